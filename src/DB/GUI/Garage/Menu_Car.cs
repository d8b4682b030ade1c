/*
 * Car garage menu with tuning, config and styling items. Config and styling start disabled unless
 * the progress flag that each one checks is set.
 */
namespace DB.GUI.Garage {
	using LanteTra;
	using LanteTra.UI;

	public class Menu_Car : HexoMenu {
		
		public MenuItem_Tuning		tuning;
		public MenuItem_Config		config;
		public MenuItem_Styling		styling;
        
        public Menu_Car( Environment env ) : base( env )
        {

			tuning = new MenuItem_Tuning( this );
			tuning.Style( "right:55%;top:0.3sh;" );
			AddItem( tuning );

			config = new MenuItem_Config( this );
			config.Style( "left:55%;top:0.20sh;" );
			// Config and styling check different progress flags; config checks the legacy flag.
			if( !Progress.GameProgress.GetFlag( Progress.ProgressFlag.__Legacy__partition_available_upgrade_styling_paint ) )
				config.Disable();
			AddItem( config );

			styling = new MenuItem_Styling( this );
			styling.Style( "left:60%;bottom:0.20sh;");
			if( !Progress.GameProgress.GetFlag( Progress.ProgressFlag.partition_available_upgrade_styling ) )
				styling.Disable();
			AddItem( styling );
		}
    }
}
