/*
 * ScriptableObject master holding the item list, with lookups by category and by category plus sub
 * ID.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ItemMasters", menuName = "ScriptableObjects/Create/ItemMasters")]
public class ItemMasters : MasterBase
    , IMasterContainer<ItemMasters.ItemMaster>
{
    [field: SerializeField]
    public List<ItemMaster> Datas { get; private set; }

    [System.Serializable]
    public class ItemMaster
    {
        public Sprite m_sprite;
        public string m_name;
        public string m_explain;
        public string m_subText;
        
        public enum Category
        {
            Default,
            Flag,
            Map
        };
        public Category m_category = Category.Default;
        public int m_subID;

        /// <summary>
        /// The ID property uses a serialized backing field, and MasterBase.GetByID reads it by
        /// reflection under the name "ID".
        /// </summary>
        [field: SerializeField]
        public int ID { get; set; }
    }

    public List<ItemMaster> GetItemsByCategory(ItemMaster.Category category)
    {
        return Datas.FindAll(x => x.m_category == category);
    }

    /// <summary>
    /// Returns the first item matching both values, or null when none does.
    /// </summary>
    public ItemMaster GetItemBySubID(ItemMaster.Category category, int subID)
    {
        return Datas.Find(x => x.m_category == category && x.m_subID == subID);
    }
}
