/*
 * Runs the garage painting toolkit for the selected car's three paint parts: 0 is the body, 1 the
 * wheels and 2 the second wheel paint. Three switchers drive it: the part selector picks the part,
 * the type switcher picks the paint partition, and the paint switcher picks or applies a paint,
 * each through an event handled here. Picking a paint stores a temporary preview on the car, and
 * applying it commits the paint and saves progress. Leaving is blocked while any preview remains,
 * and full deactivation rolls previews back and saves. Remove undoes the event wiring and the
 * temporary atlas lock taken in the constructor.
 */
using System;
using System.Collections.Generic;

using LanteTra.UI;
using LanteTra.UI.Advanced;

using DB.Cars;
using DB.GUI.Tutorial.Features;
using DB.Progress;

namespace DB.GUI.Garage.Painting
{
    public class PaintingTB : Toolkit
    {
        public static PaintingTB current;

        public readonly PaintTypeSwitched typeSwitcher;
        public readonly PaintSwitcher paintSwitcher;
        public readonly PartSelector partSwitcher;

        /// <summary>
        /// Part index 0, 1 or 2. The paint properties fall back to the body for any other value.
        /// </summary>
        private int selectedPart = 0;
        
        public PaintingTB()
        {
            current = this;

            // Locks the painting atlas for the toolkit's lifetime; Remove unlocks it.
            var paintingAtlas = Atlas.LockTemporary( @"texture/gui/atlas/painting/", "painting" );

            var currentPaint = Car.selected.paint_Body;

            partSwitcher = new PartSelector();
            paintSwitcher = new PaintSwitcher();
            typeSwitcher = new PaintTypeSwitched();

            // Runs before the event handlers are attached, so setting up the initial part does not
            // trigger PaintTypeChanged or PaintChanged.
            PartChange( 0 );

            typeSwitcher.onPaintPartitionChanged += PaintTypeChanged;
            paintSwitcher.onPaintChanged += PaintChanged;
            paintSwitcher.onPaintAplayed += PaintApplayed;
            partSwitcher.onPartChanged += PartChange;

            // Starts the painting tutorial only when the feature reference for paint partitions is
            // still needed.
            if( DB.Progress.MetaData.GameMetaData.featureReference.NeedReference( DB.Progress.MetaData.GameFeature.stylingPartition ) )
            {
                new DB.GUI.Tutorial.Features.Painting( this );
            }
        }

        /// <summary>
        /// Syncs both switchers to the part's active paint, meaning its preview if one exists and
        /// its saved paint otherwise, so a pending preview stays highlighted.
        /// </summary>
        public void PartChange( int partIndex )
        {
            selectedPart = partIndex;

            var currentPaint = activePaint;

            typeSwitcher.ChangePartition( currentPaint.paintPartition );
            paintSwitcher.ChangePaintSet( currentPaint.paintPartition, currentPaint.sample );
        }

        /// <summary>
        /// Passes -1 instead of a sample index when the partition changes.
        /// </summary>
        public void PaintTypeChanged( PaintPartition type )
        {
            paintSwitcher.ChangePaintSet( type, -1 );
        }

        /// <summary>
        /// Choosing the part's saved sample again rolls back its preview instead of storing a copy;
        /// any other sample becomes a cloned temporary. For example, on wheels, picking the sample
        /// already on paint_Wheel clears the wheel preview.
        /// </summary>
        public void PaintChanged( Paint paint )
        {
            switch( selectedPart )
            {
                case 0:
                    if( paint.sample == Car.selected.paint_Body.sample )
                    {
                        Car.selected.RolebackPaintBody();
                    }
                    else
                    {
                        // A clone is stored, so later changes to the switcher's paint object do
                        // not reach the preview.
                        Car.selected.paint_Body_Temporary = paint.Clone();
                    }
                    break;
                case 1:
                    if( paint.sample == Car.selected.paint_Wheel.sample )
                    {
                        Car.selected.RolebackPaintWheel();
                    }
                    else
                    {
                        Car.selected.paint_Wheel_Temporary = paint.Clone();
                    }
                    break;
                case 2:
                    if( paint.sample == Car.selected.paint_Wheel2.sample )
                    {
                        Car.selected.RolebackPaintWheel2();
                    }
                    else
                    {
                        Car.selected.paint_Wheel2_Temporary = paint.Clone();
                    }
                    break;
            }
            
            // Refreshes the part selector after either branch, so its slots show the current
            // preview status.
            partSwitcher.UpdateSlotChanging();
        }

        /// <summary>
        /// Puts the paint itself, not a clone, into the temporary slot and then applies it to the
        /// car. Progress is saved on every apply.
        /// </summary>
        public void PaintApplayed( Paint paint )
        {
            switch( selectedPart )
            {
                case 0:
                    Car.selected.paint_Body_Temporary = paint;
                    Car.selected.ApplayPaintBody();
                    break;
                case 1:
                    Car.selected.paint_Wheel_Temporary = paint;
                    Car.selected.ApplayPaintWheel();
                    break;
                case 2:
                    Car.selected.paint_Wheel2_Temporary = paint;
                    Car.selected.ApplayPaintWheel2();
                    break;
            }
            partSwitcher.UpdateSlotChanging();

            GameProgress.Save();
        }


        /// <summary>
        /// The part's saved paint, ignoring any preview.
        /// </summary>
        public Paint currentPaint
        {
            get
            {
                switch( selectedPart )
                {
                    case 0:
                        return Car.selected.paint_Body;
                    case 1:
                        return Car.selected.paint_Wheel;
                    case 2:
                        return Car.selected.paint_Wheel2;
                }
                return Car.selected.paint_Body;
            }
        }

        /// <summary>
        /// The part's preview if set, otherwise its saved paint.
        /// </summary>
        public Paint activePaint
        {
            get
            {
                switch( selectedPart )
                {
                    case 0:
                        return Car.selected.paint_Body_Temporary ?? Car.selected.paint_Body;
                    case 1:
                        return Car.selected.paint_Wheel_Temporary ?? Car.selected.paint_Wheel;
                    case 2:
                        return Car.selected.paint_Wheel2_Temporary ?? Car.selected.paint_Wheel2;
                }
                return Car.selected.paint_Body;
            }

        }

        /// <summary>
        /// Always returns false.
        /// </summary>
        public override bool StopRendering()
        {
            return false;
        }

        /// <summary>
        /// Calls the completion callback before the base activation.
        /// </summary>
        public override void Activation( Action onComplited )
        {
            onComplited();
            base.Activation( onComplited );
        }

        /// <summary>
        /// Checks body, then wheels, then second wheels. Only the first part with a preview opens
        /// an AttentionNotification with that index, and leaving is refused.
        /// </summary>
        public override bool TryDeactivate()
        {
            if( Car.selected.paint_Body_Temporary != null )
            {
                new AttentionNotification( 0 );
                return false;
            }
            if( Car.selected.paint_Wheel_Temporary != null )
            {
                new AttentionNotification( 1 );
                return false;
            }
            if( Car.selected.paint_Wheel2_Temporary != null )
            {
                new AttentionNotification( 2 );
                return false;
            }

            return true;
        }

        /// <summary>
        /// After the completion callback and base deactivation, every preview is rolled back. The
        /// car thumbnail is refreshed and progress is saved.
        /// </summary>
        public override void Deactivation(Action onComplited)
        {
            onComplited();
            base.Deactivation( onComplited );
            Car.selected.RolebackPaintBody();
            Car.selected.RolebackPaintWheel();
            Car.selected.RolebackPaintWheel2();
            Car.selected.UpdateThumbPicture();
            GameProgress.Save();
        }

        /// <summary>
        /// Unsubscribes the four handlers attached in the constructor and clears the static
        /// reference. It then releases the atlas lock and removes the three switchers.
        /// </summary>
        public override void Remove()
        {
            base.Remove();

            typeSwitcher.onPaintPartitionChanged -= PaintTypeChanged;
            paintSwitcher.onPaintChanged -= PaintChanged;
            paintSwitcher.onPaintAplayed -= PaintApplayed;
            partSwitcher.onPartChanged -= PartChange;

            current = null;

            Atlas.UnlockTemporary( "painting" );

            paintSwitcher.Remove();
            typeSwitcher.Remove();
            partSwitcher.Remove();
        }
    }
}
