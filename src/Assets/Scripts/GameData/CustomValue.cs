/*
 * Stores named integer values in a list found by linear search on Name; adding to an existing name
 * sums into it, so new duplicates are not created.
 */
using System.Collections.Generic;
using UnityEngine;


namespace GameData
{
	public class CustomValue
	{
		public string Name;
		public int Value;
	}

	public class CustomValues
    {
		public List<CustomValue> lists = new List<CustomValue>();

		/// <summary>
		/// Returns the first match; on a miss it reports false with value 0.
		/// </summary>
		public bool TryGetValue(string Name,out int value)
        {
			foreach (var v in lists)
            {
				if(Name == v.Name)
                {
					value = v.Value;
					return true;
                }
            }
			value = 0;
			return false;
        }


		/// <summary>
		/// Adds to every entry with that name; otherwise the passed object itself goes into the
		/// list.
		/// </summary>
		public void Add(CustomValue customValue)
        {
			bool Added = false;
			foreach (var v in lists)
			{
				if (v.Name == customValue.Name)
				{
					v.Value += customValue.Value;
					Added = true;
				}
			}
			if (!Added)
				lists.Add(customValue);
        }

		/// <summary>
		/// Creates the entry with value 0 by default; e.g. Add("X", 3) twice gives 6.
		/// </summary>
		public void Add(string name, int value = 0)
		{
			if (GetCustomValue(name) != null)
				GetCustomValue(name).Value += value;
			else
				lists.Add(
					new CustomValue
					{
						Name = name,
						Value = value
					});
		}

		public void Remove(CustomValue customValue)
        {
			lists.Remove(customValue);
		}

		public void Remove(string Name)
		{
            // Removes only the first match, and returning right after Remove stops the foreach
            // from continuing over the changed list.
            foreach (var v in lists)
            {
				if(v.Name == Name)
                {
					lists.Remove(v);
					return;
                }
            }
		}

		public CustomValue GetCustomValue(string Name)
        {
            foreach (var v in lists)
            {
				if(v.Name == Name)
                {
					return v;
                }
            }
			return null;
        }
	}
}
