using UnityEngine;

namespace UI
{
    /// <summary>
    /// Holds the painting hung in one frame. The painting is parented to the frame's transform and
    /// turned for its orientation.
    /// </summary>
    public class PaintingContainer
    {
        private readonly Transform holder;
        private Painting painting;

        /// <summary>
        /// How many times the frame has been upgraded.
        /// </summary>
        public int frameLevel { get; private set; }

        public PaintingContainer(Transform holder)
        {
            this.holder = holder;
        }

        /// <summary>
        /// A destroyed painting counts as gone.
        /// </summary>
        public bool hasPainting => painting != null;

        public Painting GetPainting()
        {
            return painting;
        }

        /// <summary>
        /// Hands the painting over and leaves the frame empty.
        /// </summary>
        public Painting TakePainting()
        {
            Painting taken = painting;
            painting = null;
            if (taken != null)
            {
                taken.transform.SetParent(null, true);
            }
            return taken;
        }

        public void PutPainting(Painting newPainting)
        {
            painting = newPainting;
            painting.transform.SetParent(holder, false);
            UpdatePaintingOrientation();
        }

        public void UpgradePaintingFrame()
        {
            frameLevel++;
        }

        /// <summary>
        /// A landscape painting is turned on its side within the frame.
        /// </summary>
        public void UpdatePaintingOrientation()
        {
            if (painting == null)
            {
                return;
            }

            painting.transform.localPosition = painting.isPortrait ? Vector3.zero : Painting.LandscapeOffset;
            painting.transform.localRotation = painting.isPortrait ? Quaternion.identity : Painting.LandscapeRotator;
        }
    }
}
