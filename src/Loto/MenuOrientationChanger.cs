/*
 * Saves and restores a per-orientation layout of menu UI objects. MenuOrientationChanger wraps
 * transforms in its nested value classes, which also record RectTransform offsets and pivot, and
 * it keeps tab collider offsets and sizes for each orientation. MenuOrientationChangerT uses the
 * generic base with the namespace-level value classes, which record anchored position and size
 * delta, and it rebuilds the theme selector after loading. Both LoadValues overrides set the
 * viewport units size for the orientation, record it as loaded, force a portrait constraint, then
 * apply saved transform values through the int overload.
 */
using System.Linq;
using UnityEngine;

namespace Loto {
    public class MenuOrientationChanger : OrientationChanger {
        public BoxCollider2D[] TabColliders;
        /// <summary>
        /// Indexed [orientation][collider]; it is allocated in init rather than set in the
        /// inspector.
        /// </summary>
        public Rect[][] TabCollidersSizes;

        protected override void init() {
            // Two slots, one per orientation, each sized to the current collider count, allocated
            // before base.init runs.
            TabCollidersSizes = new Rect[2][];
            for(int i=0;i<2;i++){
                TabCollidersSizes[i] =  new Rect[TabColliders.Length];
            }
            base.init();
        }

        public override void LoadAllTransforms(){
            // FindObjectsOfTypeAll also returns inactive objects and assets, so the scene-name
            // filter keeps only transforms whose root is in the active scene. Each one is wrapped
            // with two orientation slots.
            Transforms = Resources.FindObjectsOfTypeAll<Transform>()
            .Where((t)=> t!=null && t.root.gameObject.scene.name == SceneManagerHelper.ActiveSceneName)
            .Select((t)=>new RectTransformWithVals(t,2))
            .ToArray();

            // Select maps every element to a bool, so this logs the total number of wrapped
            // transforms.
            Debug.LogFormat("{0}",Transforms.Select((t)=>t is RectTransformWithVals).Count());
        }

        public override void SaveValues(int ind){
            base.SaveValues(ind);
        }

        public override void LoadValues(Orientation orientation) {
            for(int i=0;i<TabColliders.Length;i++){
                // Stops at the first collider that has no saved rect for this orientation, or when
                // the size table was never allocated.
                if(TabCollidersSizes==null || TabCollidersSizes.Length == 0 || TabCollidersSizes[(int)orientation].Length <= i || TabColliders.Length <= i){
                    break;
                }
                // The saved Rect's position holds the collider offset, as packed in
                // SaveValues(Orientation).
                TabColliders[i].offset = TabCollidersSizes[(int)orientation][i].position;
                TabColliders[i].size = TabCollidersSizes[(int)orientation][i].size;
            }
            
            // ViewportHandler here is the inherited member, so the enum type needs global::
            // because the member name hides the type.
            ViewportHandler.UnitsSize = ViewportHandlerSize[(int)orientation];
            LoadedOrientation = orientation;
            ViewportHandler.constraint =  global::ViewportHandler.Constraint.Portrait;
            // The int overload does the per-transform loading. This overload only adds the
            // collider and viewport steps before it.
            LoadValues((int)orientation);
        }

        public override void SaveValues(Orientation orientation){
            base.SaveValues(orientation);
            // Grows the slot when colliders were added after init. Array.Resize keeps the existing
            // entries.
            if(TabCollidersSizes[(int)orientation].Length<TabColliders.Length){
                System.Array.Resize(ref TabCollidersSizes[(int)orientation],TabColliders.Length);
            }
            for(int i=0;i<TabColliders.Length;i++){
                TabCollidersSizes[(int)orientation][i] = new Rect(TabColliders[i].offset,TabColliders[i].size);
            }
        }

        public override void AddTransform(Transform transform)
        {
            // Duplicates are detected by Transform reference. A new entry is saved into the
            // currently loaded slot straight away, so it has a value there.
            if (Transforms.Where((t)=>t.Transform == transform).Count() > 0)
            {
                Debug.Log("This transform is already added!");
                return;
            }
            ArrayExtension.PushBack<TransformWithVals>(ref Transforms, new RectTransformWithVals(transform,2));
            Transforms[Transforms.Length - 1].SaveVals(LoadedIndex);
        }

        /// <summary>
        /// Snapshot of one transform's local state plus RectTransform offsets and pivot. Inside
        /// MenuOrientationChanger this nested type hides the namespace-level one with the same
        /// name.
        /// </summary>
        [System.Serializable]
        public class RectTransformVal : TransformVal
        {
            public Vector2 OffsetMin;
            public Vector2 OffsetMax;
            public Vector2 Pivot;

            /// <summary>
            /// The offsets and pivot are copied only when the source is this nested type. Otherwise
            /// they stay zero.
            /// </summary>
            public RectTransformVal(TransformVal other)
            {
                Position = other.Position;
                Rotation = other.Rotation;
                Scale = other.Scale;
                IsActive = other.IsActive;
                if (other is RectTransformVal)
                {
                    var rtV = other as RectTransformVal;
                    OffsetMin = rtV.OffsetMin;
                    OffsetMax = rtV.OffsetMax;
                    Pivot = rtV.Pivot;
                }
            }

            public RectTransformVal()
            {
                init();
            }

            public RectTransformVal(Transform transform)
            {
                // A null transform falls back to init(). A plain Transform leaves the offsets and
                // pivot at zero.
                if (transform != null)
                {
                    Position = transform.localPosition;
                    Rotation = transform.localRotation;
                    Scale = transform.localScale;
                    IsActive = transform.gameObject.activeSelf;
                    RectTransform RT = transform as RectTransform;
                    if (RT != null)
                    {
                        Pivot = RT.pivot;
                        OffsetMin = RT.offsetMin;
                        OffsetMax = RT.offsetMax;
                    }
                }
                else
                {
                    init();
                }
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }
                RectTransformVal other = obj as RectTransformVal;
                if (other == null)
                {
                    return base.Equals(obj);
                }
                // Rotations are compared through Euler angles, and Unity's Vector == allows a
                // small tolerance, so nearly equal snapshots compare equal.
                return OffsetMin == other.OffsetMin &&
                OffsetMax == other.OffsetMax &&
                Pivot == other.Pivot &&
                Position == other.Position &&
                Rotation.eulerAngles == other.Rotation.eulerAngles &&
                Scale == other.Scale &&
                IsActive == other.IsActive;
            }
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
            public override void ApplyToTransform(Transform transform)
            {
                // Base values are applied first, then offsetMax, offsetMin and pivot, but only
                // when the target really is a RectTransform.
                base.ApplyToTransform(transform);
                var RT = transform as RectTransform;
                Debug.LogFormat("LOAD");
                if (RT != null)
                {
                    Debug.LogFormat("OffsetMax {0}", OffsetMax);
                    Debug.LogFormat("OffsetMin {0}", OffsetMin);
                    Debug.LogFormat("Pivot {0}", Pivot);
                    RT.offsetMax = OffsetMax;
                    RT.offsetMin = OffsetMin;
                    RT.pivot = Pivot;
                }
            }
        }
        [System.Serializable]
        public class RectTransformWithVals : TransformWithVals
        {
            /// <summary>
            /// Every slot starts as a snapshot of the current state, so loading a slot that was
            /// never saved reapplies the state captured when the transform was wrapped.
            /// </summary>
            public RectTransformWithVals(Transform transform, int maxOrientations)
            {
                Transform = transform;
                Vals = new RectTransformVal[maxOrientations];
                for (int i = 0; i < maxOrientations; i++)
                {
                    Vals[i] = new RectTransformVal(Transform);
                }
            }

            public override void SaveVals(int ind)
            {
                // An out-of-range index is ignored without error.
                if (ind >= 0 && ind < Vals.Length)
                {
                    Vals[ind] = new RectTransformVal(Transform);
                }
            }
            public override void LoadVals(int ind)
            {
                base.LoadVals(ind);
                Debug.LogFormat("LOAD!");
            }
        }
    }
    /// <summary>
    /// Namespace-level counterpart. Outside the nested scope, RectTransformWithVals and
    /// RectTransformVal here name the top-level classes.
    /// </summary>
    public class MenuOrientationChangerT : OrientationChangerBase<RectTransformWithVals, RectTransformVal>
    {
        public ThemeSelectFrameView ThemeSelectFrameView;
        protected override void init()
        {
            base.init();
        }

        public override void SaveValues(int ind)
        {
            base.SaveValues(ind);
        }

        public override void LoadValues(Orientation orientation)
        {
            ViewportHandler.UnitsSize = ViewportHandlerSize[(int)orientation];
            LoadedOrientation = orientation;
            ViewportHandler.constraint = global::ViewportHandler.Constraint.Portrait;
            LoadValues((int)orientation);

            // Landscape lays the themes out horizontally with a 0.5 gap, portrait vertically with
            // a 1.1 gap. InitFrame then recomputes the panel size and the positions of the theme
            // frames.
            if (ThemeSelectFrameView != null)
            {
                ThemeSelectFrameView.IsHorizontal = orientation == Orientation.Landscape;
                ThemeSelectFrameView.ThemesGap = orientation == Orientation.Landscape ? 0.5f : 1.1f;
                ThemeSelectFrameView.InitFrame();
            }
        }

        public override void SaveValues(Orientation orientation)
        {
            base.SaveValues(orientation);
        }

        public override RectTransformWithVals CreateNewVals(Transform t, int orientationLength)
        {
            return new RectTransformWithVals(t, orientationLength);
        }
    }

    /// <summary>
    /// Snapshot that adds size delta and anchored position to the base transform values.
    /// </summary>
    [System.Serializable]
    public class RectTransformVal : TransformVal{
        public Vector2 SizeDelta;
        public Vector2 AnchoredPosition;

        public RectTransformVal(TransformVal other)
        {
            Position = other.Position;
            Rotation = other.Rotation;
            Scale = other.Scale;
            IsActive = other.IsActive;
            // SizeDelta and AnchoredPosition are copied only from another instance of this class.
            if (other is RectTransformVal)
            {
                var rtV = other as RectTransformVal;
                SizeDelta = rtV.SizeDelta;
                AnchoredPosition = rtV.AnchoredPosition;
            }
        }

        public RectTransformVal()
        {
            init();
        }

        public RectTransformVal(Transform transform)
        {
            if (transform != null)
            {
                Position = transform.localPosition;
                Rotation = transform.localRotation;
                Scale = transform.localScale;
                IsActive = transform.gameObject.activeSelf;
                RectTransform RT = transform as RectTransform;
                if (RT != null)
                {
                    AnchoredPosition = RT.anchoredPosition;
                    SizeDelta = RT.sizeDelta;
                }
            }
            else
            {
                init();
            }
        }

        public override bool Equals(object obj)
        {
            // A null obj also ends up in base.Equals, because as yields null.
            RectTransformVal other = obj as RectTransformVal;
            if (other == null)
            {
                return base.Equals(obj);
            }
            return SizeDelta ==  other.SizeDelta && 
                AnchoredPosition == other.AnchoredPosition && 
                Position == other.Position &&  
                Rotation.eulerAngles == other.Rotation.eulerAngles && 
                Scale == other.Scale && 
                IsActive == other.IsActive;
        }

        /// <summary>
        /// Only the base values are applied here. Overload resolution uses the argument's static
        /// type, so the size delta and anchored position are set only through the RectTransform
        /// overload below.
        /// </summary>
        public override void ApplyToTransform(Transform transform)
        {
            base.ApplyToTransform(transform);
            
        }

        public void ApplyToTransform(RectTransform transform)
        {
            // Base values first, then sizeDelta, then anchoredPosition.
            base.ApplyToTransform(transform);
            transform.sizeDelta = SizeDelta;
            transform.anchoredPosition = AnchoredPosition;
        }
    }

    [System.Serializable]
    public class RectTransformWithVals : TransformWithValsBase<RectTransformVal>
    {
        public RectTransform RectTransform;

        public RectTransformWithVals(Transform transform, int maxOrientations) : base(transform, maxOrientations)
        {
            // Null when the transform is not a RectTransform, and LoadVals then falls back to the
            // Transform overload.
            RectTransform = transform as RectTransform;
        }

        public override void LoadVals(int ind)
        {
            if (ind >= 0 && ind < Vals.Length)
            {
                if (RectTransform != null)
                {
                    // The static type RectTransform selects the overload that also restores size
                    // and anchored position.
                    Vals[ind].ApplyToTransform(RectTransform);
                }
                else
                {
                    Vals[ind].ApplyToTransform(Transform);
                }
            }
        }

        public override RectTransformVal GetVals(Transform T)
        {
            return new RectTransformVal(T);
        }

        public void Reinit()
        {
            // Recomputes the cached cast from the current Transform field.
            RectTransform = Transform as RectTransform;
        }
    }
}
