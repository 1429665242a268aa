/*
 * Immutable pair of a gem's GameObject and its ItemController, the element type of the pool that
 * Deactivate pushes into.
 */
namespace Assets.Scripts.Model
{
    using UnityEngine;

    public struct ItemPair
    {
        public readonly GameObject       Object;
        public readonly ItemController   Controller;

        public ItemPair(GameObject o, ItemController controller)
        {
            this.Object = o;
            this.Controller = controller;
        }
    }
}
