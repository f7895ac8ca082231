/*
 * One hex tile of the board, with axial coordinates in location and the character standing on it.
 * SetShowingType sets the tile's colour, emission and child ring for selection, movement and skill
 * states. IE_SetShowingType shows a state briefly and then returns to Normal. The neighbour,
 * rotation and distance methods do axial arithmetic and resolve tiles through HexManager.INSTANCE.
 * SetCharacterInstance moves a character onto this tile.
 */
using GameData;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace GameData
{
    public class HexGrid : MonoBehaviour
    {
        public Location location;//在格子的平面坐标
        /// <summary>
        /// Holds the occupant's transform, or null when the tile is empty.
        /// </summary>
        public Transform T_Character;//在这个格中的角色

        public ShowingType showingType;

        private void Start()
        {
            // Because SetShowingType returns early when the state is unchanged, this call only
            // repaints the tile when the serialized showingType is not already Normal.
            SetShowingType(ShowingType.Normal);
        }

        // Update is called once per frame
        void Update()
        {

        }
        public void SetLocationPoint(int X,int Y)
        {
            location.x = X;
            location.y = Y;
        }

        #region 显示状态
        public void SetShowingType(ShowingType showing)
        {
            // Because of this early return, a change made outside this method, such as by
            // SetSelected, is not undone by setting the same state again.
            if (showingType == showing) return;

            showingType = showing;

            // Renderer.material gives this renderer its own material instance, so recolouring
            // affects only this tile. The ring must be child 0 and have its own MeshRenderer.
            Material material = gameObject.GetComponent<MeshRenderer>().material;
            GameObject Ring = gameObject.transform.GetChild(0).gameObject;
            Material ringMt = Ring.GetComponent<MeshRenderer>().material;

            // Selected and Target states turn emission on. Range and target states show the ring
            // in the fill colour at alpha 64, or 128 for Ally_MovingTarget. Normal and Selected
            // states hide the ring.
            switch (showing)
            {
                case ShowingType.Normal:
                    Ring.SetActive(false);
                    material.DisableKeyword("_EMISSION");
                    material.color = new Color32(84, 130, 53, 255);
                    break;
                case ShowingType.Ally_Selected:
                    Ring.SetActive(false);
                    material.EnableKeyword("_EMISSION");
                    material.color = new Color32(84, 130, 53, 255);
                    break;
                case ShowingType.Ally_MovingRange:
                    Ring.SetActive(true);
                    material.DisableKeyword("_EMISSION");
                    material.color = new Color32(196, 224, 233, 255);
                    ringMt.color = new Color32(196, 224, 233, 64);
                    break;
                case ShowingType.Ally_MovingTarget:
                    Ring.SetActive(true);
                    material.EnableKeyword("_EMISSION");
                    material.color = new Color32(196, 224, 233, 255);
                    ringMt.color = new Color32(196, 224, 233, 128);
                    break;
                case ShowingType.Ally_SkillRange:
                    Ring.SetActive(true);
                    material.DisableKeyword("_EMISSION");
                    material.color = new Color32(248, 203, 173, 255);
                    ringMt.color = new Color32(248, 203, 173, 64);
                    break;
                case ShowingType.Ally_SkillTarget:
                    Ring.SetActive(true);
                    material.EnableKeyword("_EMISSION");
                    material.color = new Color32(248, 203, 173, 255);
                    ringMt.color = new Color32(248, 203, 173, 64);
                    break;
                case ShowingType.Enemy_Selected:
                    Ring.SetActive(false);
                    material.EnableKeyword("_EMISSION");
                    material.color = new Color32(204, 78, 63, 255);
                    break;
                case ShowingType.Enemy_MovingRange:
                    Ring.SetActive(true);
                    material.DisableKeyword("_EMISSION");
                    material.color = new Color32(219, 158, 150, 255);
                    ringMt.color = new Color32(219, 158, 150, 64);
                    break;
                case ShowingType.Enemy_SkillRange:
                    Ring.SetActive(true);
                    material.DisableKeyword("_EMISSION");
                    material.color = new Color32(166, 40, 25, 255);
                    ringMt.color = new Color32(166, 40, 25, 64);
                    break;
                case ShowingType.Enemy_SkillTarget:
                    Ring.SetActive(true);
                    material.EnableKeyword("_EMISSION");
                    material.color = new Color32(166, 40, 25, 255);
                    ringMt.color = new Color32(166, 40, 25, 64);
                    break;
            }
        }

        public enum ShowingType
        {
            Normal,
            Ally_Selected,   Ally_MovingRange,   Ally_SkillRange,    Ally_MovingTarget,  Ally_SkillTarget,
            Enemy_Selected,   Enemy_MovingRange,   Enemy_SkillRange,  Enemy_SkillTarget,
        }

        /// <summary>
        /// Must be run with StartCoroutine. After ShowingTime seconds it resets to Normal, even if
        /// another state was set in the meantime.
        /// </summary>
        public IEnumerator IE_SetShowingType(ShowingType showing, float ShowingTime = 0.5f)
        {
            SetShowingType(showing);
            yield return new WaitForSeconds(ShowingTime);
            SetShowingType(ShowingType.Normal);
        }

        /// <summary>
        /// Toggles emission only and leaves showingType unchanged.
        /// </summary>
        public void SetSelected(bool Judge = true)
        {
            if (Judge)
                gameObject.GetComponent<MeshRenderer>().material.EnableKeyword("_EMISSION");
            else
                gameObject.GetComponent<MeshRenderer>().material.DisableKeyword("_EMISSION");
        }
        #endregion

        #region HexGrid的方向与距离

        //自身与周围六个方向的HexGrid,不存在的格子为null
        public List<HexGrid> GetAllNeighbors()
        {
            // This order defines the direction indices: 0 is this tile, then the offsets (1,0),
            // (0,1), (1,-1), (-1,1), (0,-1) and (-1,0).
            int x = this.location.x;
            int y = this.location.y;
            int[,] Locations = new int[,]
            {  {x,y},
               {x+1,y},
               {x,y+1},
               {x+1,y-1},
               {x-1,y+1},
               {x,y-1},
               {x-1,y}  };

            List<HexGrid> HexGrids = new List<HexGrid>();

            for (int i = 0; i < 7; i++)
            {
                // Missing tiles are added as null, so the list always has 7 entries and each
                // position matches its index.
                HexGrid grid = HexManager.INSTANCE.Find(Locations[i, 0], Locations[i, 1]);
                HexGrids.Add(grid);
            }
            return HexGrids;
        }

        //是否为周围的HexGrid,判断方向
        public bool TryGetNeighborIndex (HexGrid Neighbor,out int Index)
        {
 
            // Checks the same offsets in the same order as GetAllNeighbors. Any other location
            // gives false with Index 0.
            if (Neighbor.location.x == this.location.x && Neighbor.location.y == this.location.y)
            {
                Index = 0;
                return true;
            } else if (Neighbor.location.x == this.location.x + 1 && Neighbor.location.y == this.location.y)
            {
                Index = 1;
                return true;
            } else if (Neighbor.location.x == this.location.x && Neighbor.location.y == this.location.y + 1)
            {
                Index = 2;
                return true;
            } else if (Neighbor.location.x == this.location.x + 1 && Neighbor.location.y == this.location.y - 1)
            {
                Index = 3;
                return true;
            } else if (Neighbor.location.x == this.location.x - 1 && Neighbor.location.y == this.location.y + 1)
            {
                Index = 4;
                return true;
            } else if (Neighbor.location.x == this.location.x && Neighbor.location.y == this.location.y - 1)
            {
                Index = 5;
                return true;
            }else if (Neighbor.location.x == this.location.x - 1 && Neighbor.location.y == this.location.y)
            {
                Index = 6;
                return true;
            }
            Index = 0;
            return false;
        }

        //通过方向获得周围的HexGrid.当index=0时，返回的是自身
        public HexGrid GetNeighbor (int Index)
        {
            // Indices outside 0 to 6 give null, and index 0 gives this tile itself.
            if (Index < 0 || Index > 6) return null;
            return GetAllNeighbors()[Index];
        }
        public HexGrid GetNeighbor(Direction direction)
        {
           
            // Casts the enum straight to an index, so Direction's integer values must follow the
            // GetAllNeighbors order. There is no range check here.
            return GetAllNeighbors()[(int)direction];
        }


        //从当前HexGrid，通过方向与相对位置获得一个世界坐标不同的HexGrid
        public HexGrid GetWorldHexGrid (Direction direction,Location TargetLocation)
        {
            // Rotates the relative TargetLocation by a multiple of 60 degrees and adds it to this
            // tile's location. For (1,0), the offsets are Right (1,0), RightUp (0,1), LeftUp
            // (-1,1), Left (-1,0), LeftDown (0,-1) and RightDown (1,-1). Farther targets rotate
            // the same way, so (2,0) with RightUp gives (0,2).
            switch (direction)
            {
                case Direction.Right:
                    return HexManager.INSTANCE.Find(location + TargetLocation);
                case Direction.Left:
                    return HexManager.INSTANCE.Find(location + new Location(-TargetLocation.x, -TargetLocation.y));
                case Direction.LeftDown:
                    return HexManager.INSTANCE.Find(location + new Location(TargetLocation.y, -TargetLocation.y - TargetLocation.x));
                case Direction.RightUp:
                    return HexManager.INSTANCE.Find(location + new Location(-TargetLocation.y, TargetLocation.x + TargetLocation.y));
                case Direction.LeftUp:
                    return HexManager.INSTANCE.Find(location + new Location(-TargetLocation.y - TargetLocation.x, TargetLocation.x));
                case Direction.RightDown:
                    return HexManager.INSTANCE.Find(location + new Location(TargetLocation.x + TargetLocation.y, -TargetLocation.x));
                case Direction.Self:
                    // Self treats TargetLocation as an absolute location, not as an offset.
                    return HexManager.INSTANCE.Find(TargetLocation);
                default:
                    return null;
            }
        }

        //获取距离当前HexGrid的距离的(正整数形式)
        public int GetDistance(Location TargetLocation)
        {
            if (TargetLocation == this.location) return 0;
            Location offset = TargetLocation - location;
            // Axial distance is half the sum of |dx|, |dy| and |dx+dy|. An offset of (2,-1) gives
            // (2+1+1)/2 = 2.
            return (Mathf.Abs(offset.x) + Mathf.Abs(offset.y) + Mathf.Abs(offset.x + offset.y)) / 2;
        }
        public int GetDistance(HexGrid TargetGrid)
        {
            if (TargetGrid.location == this.location) return 0;
            return GetDistance(TargetGrid.location);
        }

        //判断方向
        public Direction GetDirection(HexGrid TargetGrid)
        {
            if (this.location == TargetGrid.location)
            {
                return Direction.Self;
            }

            // Uses world positions, not axial coordinates: the signed angle from (1,0) to (dz,
            // -dx), which lies between -180 and 180.
            float angle = Vector2.SignedAngle(new Vector2(1, 0), new Vector2(TargetGrid.transform.position.z - transform.position.z, -(TargetGrid.transform.position.x - transform.position.x)));

            // Shifting by 60 and wrapping negatives into 0..360 splits the circle into six
            // 60-degree sectors. A raw angle of -30 becomes 30 and gives RightUp. A raw angle of
            // 100 becomes 160 and gives Left.
            angle += 60;
            if (angle < 0) angle += 360;

            if (angle < 30 || angle >= 330)
            {
                return Direction.Right;
            } else if (angle < 90 && angle >= 30)
            {
                return Direction.RightUp;
            } else if (angle < 150 && angle >= 90)
            {
                return Direction.LeftUp;
            }else if (angle < 210 && angle >= 150)
            {
                return Direction.Left;
            }
            else if (angle < 270 && angle >= 210)
            {
                return Direction.LeftDown;
            }

            return Direction.RightDown;
        }
        #endregion

        public void SetCharacterInstance (Transform T_Chara)
        {
            // The previous tile is found from B_location before B_location is overwritten below,
            // so the order of these lines matters.
            Character C = T_Chara.GetComponent<CharacterInstance>().Me;
            T_Chara.position = transform.position;
            HexGrid Grid =  HexManager.INSTANCE.Find(C.B_location);
            // The old tile is cleared only if it still holds this character, so a different
            // occupant there is kept.
            if (Grid != null && Grid.T_Character == T_Chara) Grid.T_Character = null;
            C.B_location = this.location;
            this.T_Character = T_Chara;
        }

    }
}
