/*
 * Shuffles the grid's item cells in place by swapping descriptors between item positions only,
 * then moves each item's view to its new grid position.
 */
using System;

using Assets.Scripts.Helper;
using UnityEngine;

namespace Assets.Scripts.Model 
{
    public static class Shuffle 
    {
        /// <summary>
        /// buffer must have room for every item cell and serves only as scratch space. Its order
        /// never changes, because the swaps exchange only grid slots and the items' X/Y.
        /// </summary>
        public static void Do(CellDescriptor[][] cells, CellDescriptor[] buffer) 
        {
            int length = 0;
            foreach (CellDescriptor[] arrCellDescriptors in cells) 
            {
                foreach (CellDescriptor cellDescriptor in arrCellDescriptors) 
                {
                    if (CellTypeTools.IsItem(cellDescriptor.CellType)) 
                    {
                        buffer[length++] = cellDescriptor;
                    }
                }
            }

            for (int index = 0; index < length; index++) 
            {
                int otherIndex = Rnd.Range(index, length);
                if (index == otherIndex) 
                {
                    continue;
                }

                ItemController item0 = buffer[index].ItemController;
                int x0 = item0.X;
                int y0 = item0.Y;

                ItemController item1 = buffer[otherIndex].ItemController;
                int x1 = item1.X;
                int y1 = item1.Y;

                // Each swap exchanges the two descriptors in the grid and the two items'
                // coordinates, so every grid slot and its item's X/Y stay consistent for later
                // picks.
                CellDescriptor bufferItem             = cells[y0][x0];
                cells[y0][x0]                         = cells[y1][x1];
                cells[y1][x1]                         = bufferItem;

                item0.X = x1;
                item0.Y = y1;

                item1.X = x0;
                item1.Y = y0;
            }

            for (int index = 0; index < length; index++) 
            {
                ItemController item = buffer[index].ItemController;
                item.RestorePosition(GridModel.GetPosition(item.X, item.Y), ItemController.MoveVelocity);
            }
        }
    }
}
