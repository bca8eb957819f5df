/*
 * Records per-orientation snapshots of scene transforms (local position, rotation, scale and the
 * active flag) and applies them again when the orientation changes. OrientationChangerBase is the
 * MonoBehaviour API, which works by Orientation or slot index. The generic layer keeps one
 * TransformWithValsBase per transform, and each holds one TransformVal slot per index from 0 to
 * MaxOrientationNumber. LoadAllTransforms collects the scene transforms, SaveValues captures the
 * current state into a slot, and TrimStaticTransforms drops entries that are identical across
 * slots. LoadValues(Orientation) sets the viewport constraint and then applies a slot to every
 * transform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Loto.Utility;

namespace Loto
{
    [ExecuteInEditMode]
    public class OrientationChanger : OrientationChangerBase<TransformWithVals, TransformVal>
    {
        /// <summary>
        /// Supplies the concrete TransformWithVals, so the generic base can build entries that hold
        /// plain TransformVal snapshots.
        /// </summary>
        public override TransformWithVals CreateNewVals(Transform t, int orientationLength)
        {
            return new TransformWithVals(t, orientationLength);
        }
    }

    [ExecuteInEditMode]
    public abstract class OrientationChangerBase<T, TV> : OrientationChangerBase
        where T : TransformWithValsBase<TV>
        where TV : TransformVal
    {
        public T[] Transforms;

        public abstract T CreateNewVals(Transform t, int orientationLength);

        /// <summary>
        /// Acts only when Transforms is null. It then also sizes ViewportHandlerSize to one entry
        /// per slot, which is 2 when MaxOrientationNumber is 1.
        /// </summary>
        protected override void init()
        {
            if (Transforms == null)
            {
                Transforms = new T[] { };
                ViewportHandlerSize = new float[MaxOrientationNumber + 1];
            }
        }

        /// <summary>
        /// Resources.FindObjectsOfTypeAll also returns inactive objects and assets, so the
        /// scene-name filter keeps only transforms whose root is in the active scene. Each entry
        /// starts with every slot filled from the transform's current state, and the previous list
        /// is replaced.
        /// </summary>
        public override void LoadAllTransforms()
        {
            Transforms = Resources.FindObjectsOfTypeAll<Transform>()
                .Where(t => t != null && t.root.gameObject.scene.name == SceneManagerHelper.ActiveSceneName)
                .Select(t => CreateNewVals(t, MaxOrientationNumber + 1)).ToArray();
        }

        /// <summary>
        /// True when entry i's snapshots for slots or1 and or2 differ under TransformVal.Equals.
        /// </summary>
        private bool checkChanged(int or1, int or2, int i) {
            return !Transforms[i].Vals[or1].Equals(Transforms[i].Vals[or2]);
        }

        /// <summary>
        /// Compares every pair of slots and returns true at the first pair that differs; with
        /// MaxOrientationNumber 1 this is only slot 0 against slot 1.
        /// </summary>
        private bool checkChanged(int i)
        {
            for (int j = 0; j < MaxOrientationNumber; j++)
            {
                for (int k = j + 1; k < MaxOrientationNumber + 1; k++)
                {
                    if (checkChanged(j, k, i))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Keeps only the entries whose Transform still exists, differs between slots and belongs
        /// to the active scene.
        /// </summary>
        public override void TrimStaticTransforms()
        {
            List<T> trimmedTransforms = new List<T>();
            UnityEngine.Debug.LogFormat("Start trimming");
            for (int i = 0; i < Transforms.Length; i++)
            {
                if (Transforms[i] != null && Transforms[i].Transform != null && checkChanged(i))
                {
                    if (Transforms[i].Transform.root.gameObject.scene.name == SceneManagerHelper.ActiveSceneName)
                    {
                        // Nulls any later entry for the same Transform, so a duplicate is kept
                        // once; the null check above then skips those entries.
                        for (int k = i + 1; k < Transforms.Length; k++)
                            if (Transforms[k] != null && Transforms[k].Transform == Transforms[i].Transform)
                                Transforms[k] = null;

                        // If the active flag is the same in every slot, PositionOnly is set so
                        // that applying a slot leaves activeSelf alone. For example, an object
                        // active in both orientations gives move false and PositionOnly true.
                        bool move = false;
                        bool active = Transforms[i].Vals[0].IsActive;
                        for (int j = 1; j < Transforms[i].Vals.Length; j++)
                        {
                            if (active != Transforms[i].Vals[j].IsActive)
                            {
                                move = true;
                                break;
                            }
                        }
                        for (int j = 0; j < Transforms[i].Vals.Length; j++)
                            Transforms[i].Vals[j].PositionOnly = !move;
                        trimmedTransforms.Add(Transforms[i]);
                    }
                }
            }
            // The reported count is the original length minus the entries kept, so removed
            // duplicates are counted too.
            UnityEngine.Debug.LogFormat("Successfully trimmed {0} static transforms", Transforms.Length - trimmedTransforms.Count);
            Transforms = trimmedTransforms.ToArray();
        }
        /// <summary>
        /// Captures the current state of every entry into slot ind, along with the viewport's unit
        /// size. Calling init first creates the arrays when nothing has been loaded.
        /// </summary>
        public override void SaveValues(int ind)
        {
            init();
            for (int i = 0; i < Transforms.Length; i++)
            {
                Transforms[i].SaveVals(ind);
            }
            ViewportHandlerSize[ind] = ViewportHandler.UnitsSize;
            Debug.Log("Successfully saved values");
        }

        /// <summary>
        /// Does nothing when there are no entries or the first entry has no slot ind. Otherwise it
        /// records ind, applies that slot to every transform and then recomputes the viewport
        /// resolution.
        /// </summary>
        public override void LoadValues(int ind)
        {
            if (Transforms == null || Transforms.Length == 0 || Transforms[0].Vals.Length <= ind)
                return;
            LoadedIndex = ind;
            for (int i = 0; i < Transforms.Length; i++)
            {
                Transforms[i].LoadVals(ind);
            }
            ViewportHandler.ComputeResolution();
            UnityEngine.Debug.Log("Successfully loaded values");
        }

        /// <summary>
        /// Rejects a transform that is already listed. Otherwise it appends an entry whose slots
        /// all start from the current state and saves the slot that is currently loaded.
        /// </summary>
        public override void AddTransform(Transform transform)
        {

            if (Transforms.Where(t => t.Transform == transform).Count() > 0)
            {
                Debug.Log("This transform is already added!");
                return;
            }
            ArrayExtension.PushBack(ref Transforms, CreateNewVals(transform, MaxOrientationNumber + 1));
            Transforms[Transforms.Length - 1].SaveVals(LoadedIndex);
        }

        /// <summary>
        /// Removes every entry that refers to the given transform.
        /// </summary>
        public override void RemoveTransform(Transform transform)
        {
            Transforms = Transforms.Where(t => t.Transform != transform).ToArray();
        }
    }

    public abstract class OrientationChangerBase : MonoBehaviour
    {
        /// <summary>
        /// Highest slot index. Slots run from 0 to this value, so per-transform arrays have
        /// MaxOrientationNumber + 1 entries, and the Orientation overloads cast the enum to a slot
        /// index.
        /// </summary>
        public const int MaxOrientationNumber = 1;

        public Orientation LoadedOrientation
        {
            get;
            protected set;
        }

        public int LoadedIndex
        {
            get;
            protected set;
        }

        /// <summary>
        /// Viewport unit size per slot, written by SaveValues.
        /// </summary>
        public float[] ViewportHandlerSize;

        /// <summary>
        /// Raised again from ViewportHandler.OnResolutionChange through the subscription made in
        /// Awake.
        /// </summary>
        public event Action OnResolutionChange;

        public ViewportHandler ViewportHandler;

        /// <summary>
        /// ViewportHandler must already be assigned when the object awakes, because it is
        /// dereferenced here.
        /// </summary>
        void Awake ()
        {
            ViewportHandler.OnResolutionChange += callOnResolutionChange;
        }

        void callOnResolutionChange ()
        {
            OnResolutionChange.SafeInvoke();
        }

        public void ResetVals()
        {
        }

        protected abstract void init();

        /// <summary>
        /// The landscape variants map to Landscape, and the portrait variants and any other value,
        /// such as AutoRotation, map to Portrait.
        /// </summary>
        public static Orientation GetScreenOrientation()
        {
            if (Screen.orientation == ScreenOrientation.Landscape
                || Screen.orientation == ScreenOrientation.LandscapeRight
                || Screen.orientation == ScreenOrientation.LandscapeLeft)
                return Orientation.Landscape;
            if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
                return Orientation.Portrait;
            return Orientation.Portrait;
        }

        public abstract void LoadAllTransforms();

        public abstract void TrimStaticTransforms();

        public virtual void SaveValues(Orientation orientation)
        {
            SaveValues((int)orientation);
        }

        public abstract void SaveValues(int ind);

        /// <summary>
        /// Landscape constrains the viewport by height and portrait by width. The constraint is set
        /// before the slot is applied, so ComputeResolution in LoadValues(int) sees it.
        /// LoadedOrientation is updated even when LoadValues(int) returns early.
        /// </summary>
        public virtual void LoadValues(Orientation orientation)
        {
            LoadedOrientation = orientation;
            ViewportHandler.constraint = orientation == Orientation.Landscape ? ViewportHandler.Constraint.Height : ViewportHandler.Constraint.Width;
            LoadValues((int)orientation);
        }

        public abstract void LoadValues(int ind);

        public abstract void AddTransform(Transform transform);

        public abstract void RemoveTransform(Transform transform);
    }

    [Serializable]
    public class TransformVal
    {
        public Vector3 Position;
        public Quaternion Rotation;
        public Vector3 Scale;
        public bool IsActive;

        /// <summary>
        /// Set by TrimStaticTransforms; when it is true, ApplyToTransform leaves the active state
        /// unchanged. The copy constructor does not copy it, and Equals ignores it.
        /// </summary>
        public bool PositionOnly;

        /// <summary>
        /// Copies the four snapshot fields; PositionOnly keeps its default of false.
        /// </summary>
        public TransformVal(TransformVal other)
        {
            Position = other.Position;
            Rotation = other.Rotation;
            Scale = other.Scale;
            IsActive = other.IsActive;
        }

        public TransformVal()
        {
            init();
        }

        /// <summary>
        /// Captures local, parent-relative values and activeSelf. A null transform gives the
        /// identity defaults with IsActive false.
        /// </summary>
        public TransformVal(Transform transform)
        {
            if (transform != null)
            {
                Position = transform.localPosition;
                Rotation = transform.localRotation;
                Scale = transform.localScale;
                IsActive = transform.gameObject.activeSelf;
            }
            else
                init();
        }

        /// <summary>
        /// Two snapshots are equal when position, rotation as Euler angles, scale and the active
        /// flag match; Unity's Vector3 == is an approximate comparison. An object that is not a
        /// TransformVal falls back to reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            TransformVal valToComp = obj as TransformVal;
            if (valToComp == null)
                return base.Equals(obj);
            return Position == valToComp.Position && Rotation.eulerAngles == valToComp.Rotation.eulerAngles && Scale == valToComp.Scale && IsActive == valToComp.IsActive;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Resets position, rotation and scale to identity values; IsActive is not touched.
        /// </summary>
        protected virtual void init()
        {
            Position = Vector3.zero;
            Rotation = Quaternion.identity;
            Scale = Vector3.one;
        }

        /// <summary>
        /// A null transform is ignored. Position, rotation and scale are always written, and
        /// activeSelf is written only when PositionOnly is false.
        /// </summary>
        public virtual void ApplyToTransform(Transform transform)
        {
            if (transform != null)
            {
                transform.localPosition = Position;
                transform.localRotation = Rotation;
                transform.localScale = Scale;
                if (!PositionOnly)
                    transform.gameObject.SetActive(IsActive);
            }
        }
    }

    [Serializable]
    public class TransformWithVals : TransformWithValsBase<TransformVal>
    {
        public TransformWithVals() { }

        public TransformWithVals(Transform transform, int maxOrientations) : base(transform, maxOrientations) { }

        public override TransformVal GetVals(Transform T)
        {
            return new TransformVal(T);
        }
    }

    /// <summary>
    /// Pairs one Transform with one snapshot per slot. SaveVals and LoadVals ignore an index
    /// outside the Vals array.
    /// </summary>
    [Serializable]
    public abstract class TransformWithValsBase<T> where T : TransformVal
    {
        public Transform Transform;
        public T[] Vals;

        public abstract T GetVals(Transform t);

        /// <summary>
        /// Leaves Transform and Vals unset for serialization.
        /// </summary>
        public TransformWithValsBase()
        {
        }

        /// <summary>
        /// GetVals is a virtual call made from inside the constructor, so the subclass override
        /// runs before any subclass constructor body.
        /// </summary>
        public TransformWithValsBase(Transform transform, int maxOrientations)
        {
            Transform = transform;
            Vals = new T[maxOrientations];
            for(int i = 0; i < maxOrientations;i++)
                Vals[i] = GetVals(transform);
        }

        public virtual void SaveVals(int ind)
        {
            if ((0 <= ind) && (ind < Vals.Length))
                Vals[ind] = GetVals(Transform);
        }

        public virtual void LoadVals(int ind)
        {
            if ((0 <= ind) && (ind < Vals.Length))
                Vals[ind].ApplyToTransform(Transform);
        }
    }

       
}
