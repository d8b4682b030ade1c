/*
 * Character menu with perks, quests, stats and achievements items. Stats and achievements are
 * always disabled at construction, and TrainBlockCharacter also disables quests.
 */
namespace DB.GUI.Garage {
	using LanteTra.UI;
	using LanteTra;

	public class Menu_Character : HexoMenu {

		MenuItem_Char_Perks			skills;
		MenuItem_Char_Quests		tacks;
		MenuItem_Char_Stat			stat;
		MenuItem_Char_Achiviments	achivements;

		public Menu_Character( Environment env ) : base( env )
        {
			skills = new MenuItem_Char_Perks( this );
			skills.Style( "right:60%;top:0.25sh;" );
			AddItem( skills );

			tacks = new MenuItem_Char_Quests( this );
			tacks.Style( "right:54%;bottom:0.17sh;" );
			AddItem( tacks );

			stat = new MenuItem_Char_Stat( this );
			stat.Style( "left:57%;top:0.19sh;" );
			stat.Disable();
			AddItem( stat );

			achivements = new MenuItem_Char_Achiviments( this );
			achivements.Style( "left:60%;bottom:0.20sh;" );
			achivements.Disable();
			AddItem( achivements );
		}

		/// <summary>
		/// Leaves only the perks item enabled; nothing in this class enables the items again.
		/// </summary>
		public void TrainBlockCharacter()
        {
			tacks.Disable();
			stat.Disable();
			achivements.Disable();
		}
	}
}
