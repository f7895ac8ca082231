/*
 * Builds and owns the board's hex tiles. It instantiates a hexagon prefab for each axial
 * coordinate, places it and records it in hexGrids. It also exposes itself as INSTANCE for
 * HexGrid's lookups. Lookup, removal, mouse picking and display resets all scan hexGrids. Start
 * must run before any tile is created.
 */
using GameData;
using System.Collections.Generic;
using UnityEngine;


namespace GameData
{

    public class HexManager : MonoBehaviour
    {
        public List<HexGrid> hexGrids;
        public static HexManager INSTANCE;
        private Object Hexagon;
        public readonly float InnerRadius = 0.62f;
        /// <summary>
        /// With InnerRadius at 0.62, this is about 0.716.
        /// </summary>
        public readonly float OuterRadius = (1.24f * Mathf.Sqrt(3) / 3);
        // Use this for initialization
        void Start()
        {
            INSTANCE = this;
            Hexagon = Resources.Load("Prefabs/Environment Prefabs/Gameplay/FX Hexagon Green");
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void CreateFomation ()
        {
            // A 3 by 3 field gives rows y=0 and y=1 with x from 0 to 2, and row y=2 with x from -1
            // to 1. Removing two tiles leaves 7.
            CreateHexField(3, 3);
            Remove(0, 0);
            Remove(-1, 2);
        }

        public void CreateHexField(int X_Number,int Y_Number)
        {
            for(int y = 0; y < Y_Number; y++)
            {
                // Integer division truncates toward zero, so start is 0 for y of 0 or 1 and -1 for
                // y of 2 or 3.
                int start = -y / 2;
                for (int x = start; x < start+ X_Number; x++)
                {            
                    CreateHex(x, y);
                }
            }
            
        }       

        private float GetRadiusAngle(int Angle)
        {
            return (float)Angle / 180 * Mathf.PI;
        }

        private GameObject CreateHex(int x,int y)
        {
            float _x = 0;
            float _z = 0;
            // Tile centres are 1.24 apart: (1,0) is at z 1.24, and (0,1) is at z 0.62 and x about
            // -1.07.
            _z = 2 * InnerRadius * (x + y * Mathf.Cos(GetRadiusAngle(60)));
            _x = -2 * InnerRadius * (y * Mathf.Sin(GetRadiusAngle(60)));          
            GameObject Hex = (GameObject)Instantiate(Hexagon,transform);
            Hex.transform.localPosition = new Vector3(_x, 0, _z);
            Hex.GetComponent<HexGrid>().SetLocationPoint(x, y);

            hexGrids.Add(Hex.GetComponent<HexGrid>());

            return Hex;
        }

        public HexGrid Find (int x,int y)
        {
            foreach(HexGrid h in hexGrids)
            {
                if (h.location.x == x && h.location.y == y)
                    return h;
            }
            return null;
        }

        public HexGrid Find(Location location)
        {
            foreach (HexGrid h in hexGrids)
            {
                if (h.location == location)
                    return h;
            }
            return null;
        }

        public void Remove (int x,int y)
        {
            HexGrid hex = Find(x, y);
            if(hex != null)
            {
                hexGrids.Remove(hex);
                // Destroy is deferred to the end of the frame, but the tile has already left
                // hexGrids, so Find stops returning it immediately.
                Destroy(hex.gameObject);
            }           
        }

        public bool CheckMouse_Raycast(out HexGrid PointHex)
        {
            PointHex = null;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if(Physics.Raycast(ray,out RaycastHit hit))
            {
                Vector3 _point =  transform.InverseTransformPoint(hit.point);
                foreach(HexGrid h in hexGrids)
                {
                    // Any collider counts as a hit. The first tile whose centre lies within
                    // InnerRadius of the hit in the x-z plane is returned. Hits near a hexagon's
                    // corners fall outside that circle and return false.
                    if (Vector2.Distance(new Vector2(_point.x, _point.z), 
                        new Vector2(h.transform.localPosition.x, h.transform.localPosition.z)) <= InnerRadius)
                    {
                        PointHex = h;
                        return true;
                    }
                       
                }                      
            }
            return false;
        }

        public void RecoverShowingType()
        {
            foreach (HexGrid g in hexGrids)
            {
                if (g.showingType != HexGrid.ShowingType.Normal)
                    g.SetShowingType(HexGrid.ShowingType.Normal);
            }
        }
    }
}
