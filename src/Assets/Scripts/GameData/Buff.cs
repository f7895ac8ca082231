/*
 * Serializable pair of the card that defines a buff and its stack value.
 */
using UnityEngine;
using System;
namespace GameData
{
    [Serializable]
    public class Buff
    {
        public Card BuffCard;
        public int stack;       // 与此相关的数值
    }

}
