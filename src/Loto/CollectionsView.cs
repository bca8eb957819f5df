/*
 * Shows one item collection at a time from the collections model: its name, coin bonuses, progress
 * and item icons. Awake runs Initialization, which hooks the previous and next buttons to public
 * events that this view also subscribes to. A press therefore plays a sound and steps the index
 * with wrap-around. Every change of the shown collection goes through ShowCollection, which also
 * reruns when the model reports a change. Item clicks are forwarded together with the current
 * collection index.
 */
using System;
using UnityEngine;

namespace Loto
{
    public class CollectionsView : MonoBehaviour
    {
        public delegate void OnItemClickDelegate(int collection, int item);

        public int CurrentCollection
        {
            get { return currentCollection; }
            set { ShowCollection(value); }
        }

        public ButtonView PrevCollection;
        public ButtonView NextCollection;
        public TextMesh CollectionName;
        public TextMesh SilverCoinsBonus;
        public TextMesh GoldCoinsBonus;
        public CollectionItem[] Items;
        public Utility.CollectionSpritesArray CollectionsSprites;
        public TextMesh CollectionProgress;

        public event Action OnNextCollectionClick;
        public event Action OnPrevCollectionClick;
        public event OnItemClickDelegate OnItemClick;

        /// <summary>
        /// Index into Model.Collections.Collections of the collection on screen. Only
        /// ShowCollection changes it, and only after a range check.
        /// </summary>
        private int currentCollection = 0;

        public void Initialization(int currentCollection = 0)
        {
            // This view's own handlers are added to the public events, so outside subscribers to
            // OnPrevCollectionClick and OnNextCollectionClick run alongside the sound and the page
            // change.
            OnPrevCollectionClick += buttonSoundAndShowPrev;
            OnNextCollectionClick += buttonSoundAndShowNext;

            if (PrevCollection != null)
            {
                PrevCollection.Initialization(callOnPrevCollectionClick);
            }
            if (NextCollection != null)
            {
                NextCollection.Initialization(callOnNextCollectionClick);
            }

            ShowCollection(currentCollection);
            Model.Collections.OnCollectionChanged += Collections_OnCollectionChanged;
        }

        private void callOnPrevCollectionClick()
        {
            DelegateExtension.SafeInvoke(OnPrevCollectionClick);
        }

        private void callOnNextCollectionClick()
        {
            DelegateExtension.SafeInvoke(OnNextCollectionClick);
        }

        private void buttonSoundAndShowPrev()
        {
            SoundManager.PlaySound(SoundManager.GetSoundPackage().MenuButton);
            ShowPrevCollection();
        }

        private void buttonSoundAndShowNext()
        {
            SoundManager.PlaySound(SoundManager.GetSoundPackage().MenuButton);
            ShowNextCollection();
        }

        private void Collections_OnCollectionChanged()
        {
            ShowCollection(currentCollection);
        }

        void Awake()
        {
            Initialization();
        }

        void OnDestroy()
        {
            // Unsubscribing here stops the model event from calling into a destroyed view.
            Model.Collections.OnCollectionChanged -= Collections_OnCollectionChanged;
        }

        public void ShowNextCollection()
        {
            var colls = Model.Collections.Collections;
            // Wraps past the end: with 4 collections, index 3 goes to (3 + 1) % 4 = 0.
            ShowCollection((currentCollection + 1) % colls.Length);
        }

        public void ShowPrevCollection()
        {
            var colls = Model.Collections.Collections;
            // Length is added before the modulo because C# keeps the sign of the dividend. From 0
            // with 4 collections this gives (0 + 4 - 1) % 4 = 3 rather than -1.
            ShowCollection((currentCollection + colls.Length - 1) % colls.Length);
        }

        public void ShowCollection(int collection)
        {
            // A null collection table or an out-of-range index is ignored, and the previous
            // collection stays on screen.
            if (Model.Collections.Collections == null || collection < 0 || Model.Collections.Collections.Length <= collection)
            {
                return;
            }
            currentCollection = collection;
            var info = Model.Collections.Collections[currentCollection];

            if (SilverCoinsBonus != null)
            {
                // The bonus tables are indexed by the collection's position, so they need an entry
                // for every collection.
                SilverCoinsBonus.text = string.Format("+{0}", Data.DailyBonus.collectionsBonusSilver[collection]);
            }

            if (GoldCoinsBonus != null)
            {
                GoldCoinsBonus.text = string.Format("+{0}", Data.DailyBonus.collectionsBonusGold[collection]);
            }

            if (CollectionName != null)
            {
                CollectionName.text = TextManager.GetString(info.Name);
            }

            if (CollectionProgress != null)
            {
                CollectionProgress.text = string.Format("{0} / {1}", info.NumCollected(), info.Items.Length);
            }

            // Items must hold at least as many views as the collection has items. Icons come from
            // the sprite set at info.Index, and an item counts as collected once its count is
            // above zero.
            for (int i = 0; i < info.Items.Length; i++)
            {
                Items[i].Initialize(CollectionsSprites.CollectionsSprites[info.Index].sprites[i], info.Items[i].CompliteCount > 0, info.Items[i].CompliteCount, onItemClick, i);
            }
        }

        private void onItemClick(int index)
        {
            if (OnItemClick != null)
            {
                OnItemClick(currentCollection, index);
            }
        }
    }
}
