public class Relic
{
   
}
