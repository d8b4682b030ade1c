/*
 * Animates a crop rectangle over an element subtree. Each Update interpolates between two
 * rectangles and walks the target and all its descendants depth-first. The target gets the
 * interpolated rectangle, and each descendant gets its parent node's crop clamped inside the
 * rectangle passed down from the element it was reached through.
 */
using LanteTra.UI.Animations.Label;

namespace LanteTra.UI.Animations
{
    public class CropRect : KeyFrame
    {
        /// <summary>
        /// These are the rectangles at progress 0 and 1. Lerp returns its result in pixel units
        /// whatever units these hold.
        /// </summary>
        private StyleRect start, end;

        public CropRect(StyleRect start, StyleRect end)
        {
            this.start = start;
            this.end = end;
        }

        internal override void Init(Element target)
        {
            base.Init(target);
        }

        public override void Update(float progress)
        {
            // Each edge moves linearly. For example, a start left of 0 and an end left of 100 give
            // a left of 25 at progress 0.25.
            StyleRect rect = StyleRect.Lerp(start,end,progress);
            Crop(target, rect);
        }

        void Crop(Element elem, StyleRect parentCrop)
        {
            if (elem != target)
            {
                // Clamping raises left and top and lowers right and bottom, so it only shrinks the
                // rectangle when left is below right and top is below bottom.
                elem.cropRect = elem.parentNode.cropRect;
                if (elem.cropRect.left < parentCrop.left)
                    elem.cropRect.left = parentCrop.left;
                if (elem.cropRect.top < parentCrop.top)
                    elem.cropRect.top = parentCrop.top;

                if (elem.cropRect.right > parentCrop.right)
                    elem.cropRect.right = parentCrop.right;
                if (elem.cropRect.bottom > parentCrop.bottom)
                    elem.cropRect.bottom = parentCrop.bottom;
            }
            else
                elem.cropRect = parentCrop;

            elem.Crop(parentCrop);

            for (Element elemC = elem.firstChild; elemC != null; elemC = elemC.nextElement)
                Crop(elemC, elem.cropRect);
        }

    }
}
