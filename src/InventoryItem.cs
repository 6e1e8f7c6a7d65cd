/*
 * Pairs an Item with a Vector3 offset. Both are fixed at construction and exposed only through
 * read-only getters.
 */
using UnityEngine;

public class InventoryItem  {

    private Item m_Item;
    private Vector3 m_vOffset = Vector3.zero;


    public InventoryItem(Item _item, Vector3 _vOffset)
    {
        m_Item = _item;
        m_vOffset = _vOffset;
    }

    public Item GetItem() {  return m_Item; }

    public Vector3 GetOffset () { return m_vOffset; }

}
