/*
 * Provides developer-only burger menu pages, reached from the testing entry on the main page. The
 * root page pushes sub-pages for saving progress to numbered slots, loading it back, and resetting
 * progress, and it also has an entry that grants gold. Slots are files named test_slot_N.sav in
 * the profile directory, for N from 0 to 4, and each page is built only from which of those files
 * exist at construction time. Loading and resetting both close the application once the progress
 * call returns. Each page stacks its rows with the same top, stride and splitter layout.
 */
using System.IO;

using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Advanced;


using DB.Environments;
using DB.Progress;

namespace DB.GUI.Garage.Burger
{
    public class Testing : ContentHolder
    {
        public Testing( BurgerMenu menu ) : base( menu, true )
        {
            var top = 0.165f; var stride = 0.082f;

            var items = new System.Collections.Generic.List<MenuItem>();

            items.Add( new MenuItem( "Сохранение", () => { menu.PushContent( new Testing_Save( menu ) ); } ) );
            items.Add( new MenuItem( "Загрузить", () => { menu.PushContent( new Testing_Load( menu ) ); } ) );
            items.Add( new MenuItem( "Прогресс", () => { menu.PushContent( new Testing_Reset( menu ) ); } ) );
            // Grants 1000 gold directly, with no page change.
            items.Add( new MenuItem( "Добавить голду", () => { PlayerState.AddGold( 1000 ); } ) );

            for( int i = 0; i < items.Count; i++ )
            {
                var item = items[i];
                if( item == null )
                {
                    continue;
                }

                item.AppendTo( this );
                item.top = new Unit( i * stride + top, SUnit.screenHeight );
                if( i != 0 )
                {
                    item.CreateSplitter();
                }
            }
        }
    }
    /// <summary>
    /// Lists all five slots. The label depends on whether the slot file already exists, but both
    /// variants call SaveToSlot.
    /// </summary>
    public class Testing_Save : ContentHolder
    {
        public Testing_Save( BurgerMenu menu ) : base( menu, true )
        {

            var top = 0.165f; var stride = 0.082f;

            var items = new System.Collections.Generic.List<MenuItem>();

            for( int i = 0; i < 5; i++ )
            {
                // A per-iteration copy is needed because a for loop shares one variable across
                // iterations; capturing i would make every lambda see 5 after the loop ends.
                int slotIndex = i;
                var fileName = Path.Combine( ProfileMeneger.profileDirectory, "test_slot_" + slotIndex + ".sav" );
                if( File.Exists( fileName ) )
                {
                    // Slots are shown numbered from 1, while files and SaveToSlot use 0-based
                    // indices.
                    var item = new MenuItem( "Переписать #" + ( i + 1 ), () => { SaveToSlot( slotIndex ); } );
                    items.Add( item );
                }
                else
                {
                    var item = new MenuItem( "Сохранить #" + ( i + 1 ), () => { SaveToSlot( slotIndex ); } );
                    items.Add( item );
                }
            }

            for( int i = 0; i < items.Count; i++ )
            {
                var item = items[i];
                item.AppendTo( this );
                item.top = new Unit( i * stride + top, SUnit.screenHeight );
                if( i != 0 )
                {
                    item.CreateSplitter();
                }
            }
        }

        private void SaveToSlot( int i )
        {
            GameProgress.SaveToslot( i );
        }
    }
    /// <summary>
    /// Lists only slots whose file exists, so the row position may differ from the slot number. For
    /// example, if only slots 2 and 4 exist, the rows are #3 at 0.165sh and #5 at 0.247sh.
    /// </summary>
    public class Testing_Load : ContentHolder
    {
        public Testing_Load( BurgerMenu menu ) : base( menu, true )
        {
            var top = 0.165f; var stride = 0.082f;

            var items = new System.Collections.Generic.List<MenuItem>();
            for( int i = 0; i < 5; i++ )
            {
                int slotIndex = i;
                var fileName = Path.Combine( ProfileMeneger.profileDirectory, "test_slot_" + slotIndex + ".sav" );
                if( File.Exists( fileName ) )
                {
                    var item = new MenuItem( "Загрузить #" + ( i + 1 ), () => { LoadFromSlot( slotIndex ); } );
                    items.Add( item );
                }
            }

            for( int i = 0; i < items.Count; i++ )
            {
                var item = items[i];
                item.AppendTo( this );
                item.top = new Unit( i * stride + top, SUnit.screenHeight );
                if( i != 0 )
                {
                    item.CreateSplitter();
                }
            }
        }

        /// <summary>
        /// The application closes immediately after restoring the slot.
        /// </summary>
        private void LoadFromSlot( int i )
        {
            GameProgress.RestoreFromSlot( i );
            Application.Close();
        }
    }
    /// <summary>
    /// Has a single row that resets all progress and then closes the application.
    /// </summary>
    public class Testing_Reset : ContentHolder
    {
        public Testing_Reset( BurgerMenu menu ) : base( menu, true )
        {
            var top = 0.165f; var stride = 0.082f;

            var items = new System.Collections.Generic.List<MenuItem>();

            var item = new MenuItem( "Сбросить", () => { LoadFromSlot(); } );
            items.Add( item );

            // With only one item, the loop never creates a splitter.
            for( int i = 0; i < items.Count; i++ )
            {
                var itm = items[i];
                itm.AppendTo( this );
                itm.top = new Unit( i * stride + top, SUnit.screenHeight );
                if( i != 0 )
                {
                    itm.CreateSplitter();
                }
            }
        }

        private void LoadFromSlot()
        {
            GameProgress.ResetProgress();
            Application.Close();
        }
    }
}
