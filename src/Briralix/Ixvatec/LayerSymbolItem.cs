/*
 * Holds a Unity-serialized list of image items for one symbol and reports what fraction of them
 * are complete. Items are added without duplicates, and opacity changes go to every held item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Briralix.Ixvatec
{
    
    
    [Serializable]
    public class LayerSymbolItem
    {
        [SerializeField] private List<LayerImageItem> _imageItems = new List<LayerImageItem>();

        public bool IsComplete { get; set; } = false;
        
        public List<LayerImageItem> GetImageItems => _imageItems;
        
        public string Key;
        public Color Color;
        public int TextureId;
        public bool AutoSelect = true;
        public GameEnums.SymbolItems ItemType;
        
        /// <summary>
        /// Fraction of items marked complete, e.g. 3 of 4 gives 0.75; with no items this is 0f/0,
        /// which gives NaN.
        /// </summary>
        public float Progress => (float) _imageItems.Count(i => i.IsComplete) / _imageItems.Count;
        public bool HasItems => _imageItems.Count > 0;
        public int ItemsCount => _imageItems.Count;

        public void AddItem(LayerImageItem item)
        {
            // Contains keeps the same item from being added twice.
            if(!_imageItems.Contains(item)) _imageItems.Add(item);
        }

        public void SetOpacity(float opacity, bool force = true)
        {           
            foreach (var item in _imageItems)
            {
                // force picks SetNumberOpacity; otherwise ChangeNumberOpacity gets the same value.
                if(force) item.SetNumberOpacity(opacity);
                else item.ChangeNumberOpacity(opacity);
            }
        }                        
    }
}
