/*
 * Keeps a keyed set of item views built from a template under a content transform. Initialize
 * destroys any existing views, clears the pending queue, resets the occlusion helper and builds
 * the new entries. While the GameObject is inactive in the hierarchy, entries are queued instead
 * of instantiated, and OnEnable builds them later.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI.Extensions;
using Zenject;

namespace Briralix.Ixvatec
{
    public class UIImageLoadingList<T, U> : MonoBehaviour where T : UIImageLoadingItem<U>
    {
        [SerializeField]
        protected RectTransform _content;
        [SerializeField]
        protected UI_ScrollRectOcclusion _scrollViewOcclusion;
        [SerializeField]
        protected string _listType;
        [SerializeField]
        protected T _baseItem;

        /// <summary>
        /// The field is static per closed generic type, so only the first instance to wake of each
        /// T and U combination is stored. _signalBus always resolves through that instance.
        /// </summary>
        private static UIImageLoadingList<T, U> _instance;
       
        protected readonly Dictionary<string, T> _items = new Dictionary<string, T>();
        protected readonly Dictionary<string, U> _newItems = new Dictionary<string, U>();
        
        protected bool _firstInititalize = true;

        protected static SignalBus _signalBus => _instance.signalBus;

        [Inject]
        private readonly SignalBus signalBus;


        protected virtual void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
        }

        public virtual void Initialize(string listType, Dictionary<string, U> items, [NotNull] Action<bool> callback)
        {
            _listType = listType;

            if (_items != null && _items.Count > 0)
            {
                foreach (var item in _items)
                {
                    Destroy(item.Value.gameObject);
                }

                _items.Clear();
            }
            _newItems.Clear();

            if (_scrollViewOcclusion != null)
            {
                _scrollViewOcclusion.ClearItems();
                _scrollViewOcclusion.SetStatusGridComponents(true);
            }

            if (items != null && items.Count > 0)
            {
                CreateItems(items);
            }

            // Reports true when any views were built or entries were queued for the next enable.
            callback.Invoke(_items.Count > 0 || _newItems.Count > 0);
        }

        protected virtual void UpdateOcclusionView()
        {
            if (_scrollViewOcclusion != null)
            {
                // The occlusion helper is re-initialised only on the first update that has items,
                // and the flag is turned off even when there are none. The content size is
                // refreshed on every call.
                if (_firstInititalize)
                {
                    _firstInititalize = false;

                    if (_items.Count > 0)
                    {
                        _scrollViewOcclusion.ReInit();
                    }
                }

                _scrollViewOcclusion.UpdateContentSize();
            }
        }

        protected virtual void CreateItems(Dictionary<string, U> items)
        {
            if (gameObject.activeInHierarchy)
            {
                foreach (var item in items)
                {
                    var listItem = CreateItem(item);

                    if (listItem != null)
                    {
                        _items.Add(item.Key, listItem);
                    }

                    // On the first build every view is activated and an end-drag signal with the
                    // list type is fired.
                    if (_firstInititalize)
                    {
                        listItem.gameObject.SetActive(true);
                    }
                }

                if (_firstInititalize)
                {
                    _signalBus.Fire(new OnUIImageListEndDragSignal(_listType));
                }

                UpdateOcclusionView();
            }
            else
            {
                foreach (var item in items)
                {
                    // Keys already queued are skipped, so the first value queued for a key is the
                    // one built on enable.
                    if (!_newItems.ContainsKey(item.Key))
                    {
                        _newItems.Add(item.Key, item.Value);
                    }
                }
            }
        }

        protected virtual T CreateItem(KeyValuePair<string, U> item)
        {
            var listItem = Instantiate(_baseItem, _content);
            listItem.SetItem(_listType, item);

            return listItem;
        }

        protected virtual void OnEnable()
        {
            if (_newItems.Count > 0)
            {
                CreateItems(_newItems);
                // Cleared after building so the same entries are not instantiated again on the
                // next enable.
                _newItems.Clear();
            }
        }
    }
}
