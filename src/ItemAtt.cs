using System;
using UnityEngine;

namespace IdleDefense
{
    /// <summary>
    /// Definition of one hero's item of one type (weapon, armor, accessory), read from
    /// Data/ItemAtts: its main attribute and two sub attributes are buff ids.
    /// </summary>
    [Serializable]
    public class ItemAtt
    {
        public int id;
        public int heroID;
        public int itemType;
        public int mainAtt;
        public int subAtt1;
        public int subAtt2;
        public string name;
        public string iconName;

        public string getName()
        {
            return name;
        }

        public Sprite getIcon()
        {
            return SpritesCollection.instance.GetItemIcon(iconName);
        }
    }

    /// <summary>
    /// One attribute row of the item board: the value now and after the next level or rank (empty
    /// text when there is none).
    /// </summary>
    public class ItemAttDescription
    {
        public int id;
        public string name;
        public string current;
        public string next;
    }

    /// <summary>
    /// A row of Data/ItemBonus: how an item attribute adds up and how much a sub attribute gains
    /// per star. Type "B" adds to the artifact bonus, "P" compounds with it.
    /// </summary>
    [Serializable]
    public class ItemBonusParse
    {
        public int id;
        public string name;
        public string type;
        public int maximum;
        public float gainPerStar;
    }
}
