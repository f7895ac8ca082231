/*
 * Lets the player drag a hero model around the formation grid, with the selection highlight
 * following the cell under the model. OnMouseDown records the hero's starting cell and the nearest
 * cell. OnMouseDrag moves the model on the X/Z plane inside a square around cell (1,1) and
 * re-highlights. OnMouseUp places the hero on the highlighted cell and moves any hero already
 * there back to the starting cell.
 */
using System.Collections;
using System.Collections.Generic;
using GameData;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Hero = GameData.Hero;

public class SetHeroPosition : MonoBehaviour
{
    /// <summary>
    /// Distance within which a cell counts as under the model. It also sets the size of the drag
    /// box: 1.8 × 0.62 gives 1.116 units either side of the centre cell.
    /// </summary>
    private static readonly float MatchingOffset = 0.62f;
    //点中角色后应该可以移动
    bool isMouseDrag;
    //定义角色坐标
    Vector3 pos;
    Vector3 screenPosition;
    HexGrid MyGrid;
    HexGrid StartGrid;
    // Start is called before the first frame update
    void Start()
    {
        isMouseDrag = false;
    }

    private void OnMouseDown()
    {
        // Saves the model's screen depth so the drag keeps the model at the same distance from the
        // camera.
        screenPosition = Camera.main.WorldToScreenPoint(gameObject.transform.position);
        StartGrid = HexManager.INSTANCE.Find(GetComponent<CharacterInstance>().Me.B_location);
        // Finds the cell nearest the model by world distance, starting from a limit of 999.
        float minDis = 999;
        foreach (HexGrid grid in HexManager.INSTANCE.hexGrids)
        {
            float dis = Vector3.Distance(grid.transform.position, transform.position);
            if (dis < minDis)
            {
                minDis = dis;
                MyGrid = grid;
            }
        }
        MyGrid.SetShowingType(HexGrid.ShowingType.Ally_Selected);
        isMouseDrag = true;
    }

    private void OnMouseDrag()
    {
        if (isMouseDrag)
        {
            //三个参数，鼠标x,y和z坐标
            Vector3 mousePosition = new Vector3(
                Input.mousePosition.x, Input.mousePosition.y, screenPosition.z);
            //把点转换为世界坐标
            Vector3 objPosition = Camera.main.ScreenToWorldPoint(mousePosition);
            Vector3 Centre = HexManager.INSTANCE.Find(1, 1).transform.position;
            // Clamps X and Z only. The model keeps its own Y coordinate, so it slides over the
            // field and never leaves it.
            objPosition.x = Mathf.Clamp(objPosition.x, Centre.x - 1.8f * MatchingOffset, Centre.x + 1.8f * MatchingOffset);
            objPosition.z = Mathf.Clamp(objPosition.z, Centre.z - 1.8f * MatchingOffset, Centre.z + 1.8f * MatchingOffset);
            //设置物体移动的位置为鼠标的位置
            gameObject.transform.position = new Vector3(objPosition.x, gameObject.transform.position.y, objPosition.z);
            foreach (HexGrid grid in HexManager.INSTANCE.hexGrids)
            {
                // If several cells lie within MatchingOffset, the last one in hexGrids becomes
                // MyGrid.
                if (Vector3.Distance(transform.position, grid.transform.position) <= MatchingOffset)
                {
                    MyGrid.SetShowingType(HexGrid.ShowingType.Normal);
                    MyGrid = grid;
                    MyGrid.SetShowingType(HexGrid.ShowingType.Ally_Selected);
                }
            }
            
            
            
            

        }
    }

    //鼠标抬起的时候把人物放置到所在的格子，若格子已有人物则与其交换位置
    private void OnMouseUp()
    {
        isMouseDrag = false;
        if (MyGrid.T_Character != null)
        {
            // Swaps: the hero already on the target cell, if any, is put on the cell this hero
            // started from.
            StartGrid.SetCharacterInstance(MyGrid.T_Character);
        }
        MyGrid.SetCharacterInstance(transform);

        // Clears the highlight after 0.3 seconds instead of at once.
        StartCoroutine(ResetHexGridShowingType(MyGrid));
    }
    IEnumerator ResetHexGridShowingType(HexGrid hexGrid)
    {
        yield return new WaitForSeconds(0.3f);
        hexGrid.SetShowingType(HexGrid.ShowingType.Normal);
    }
}
