/*
 * Base for menus whose items appear in a random order, one after another, with a hint label that
 * fades in and out. Subclasses register items with AddItem in their constructors. Activation
 * shuffles the items and schedules each one to show. Update fades the hint in while hint text is
 * set and fades it out once the text is null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DB.GUI.Garage {
	using LanteTra.UI;
	using LanteTra;

	public abstract class HexoMenu : Menu {
		private List<MenuItem> items;
		private Label hintLabel;

		private string hintText;

		/// <summary>
		/// The alpha starts at 0 and serves as the fade state that Update reads and changes.
		/// </summary>
		private Color hintColor = new Color(0.93f, 0.73f, 0.12f, 0);
		

		public HexoMenu( Environment environment ) : base( environment )
        {
			hintLabel = new Label(new Unit(0.06f, LanteTra.UI.SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SetText(string.Empty)
				.SetLineHeight(1)
				.SDF_SetThreshold(0.09f, 0.5f)
				.Hide()
				.Style("width:1sh;height:0.1sh;center:0px;top:0.1sh;")
				.AppendTo(container) as Label;

			items = new List<MenuItem>( 5 );
		}


		/// <summary>
		/// A null hint leaves the label text unchanged; Update then fades the label out.
		/// </summary>
		public void SetmenuHint( string hint ) {
			hintText = hint;
			if (hint != null)
				hintLabel.SetText(hint, false);
		}
		
		/// <summary>
		/// Items stay hidden until Activation schedules them to show.
		/// </summary>
		protected void AddItem( MenuItem item )
        {
			container.Append( item );
			items.Add( item );
			item.Hide();
		}


		public override void Activation(System.Action onComplited)
        {
			base.Activation( onComplited );

			int count = items.Count;
			// Performs 2×count swaps, each exchanging the item at i % count with a randomly chosen
			// index. With no items the loop is skipped.
			for (int i = 0; i < count * 2; i++) {
				int a = i % count;
				MenuItem tmp = items[a];
				int r = Random.Range(0, count);
				items[a] = items[r];
				items[r] = tmp;
			}
			for ( int i = 0; i < count; i++ )
            {
				// Copying i into j gives each timer callback its own index. The delays step by
				// 0.07 s, so four items show at 0, 0.07, 0.14 and 0.21 s.
				int j = i;
				items[j].Prepare();
				new Timer(i * 0.07f, () => { items[j].Show(); items[j].Init(); }, "showItem");
			}
		}

		public override void Update()
        {
			base.Update();

			if (hintText != null) {
				if (hintColor.a < 1) {
					if (hintColor.a == 0)
						hintLabel.Show();
					// The alpha rises by 3 per second, so a full fade takes about a third of a
					// second.
					hintColor.a += Time.deltaTime * 3;
					hintLabel.color = hintColor;
				}
			}
            else
				if(hintColor.a > 0)
                {
					hintColor.a -= Time.deltaTime * 3;
					hintLabel.color = hintColor;
					if(hintColor.a <= 0)
                    {
						hintLabel.Hide();
						// Resetting the alpha to exactly 0 lets the next fade-in call Show again.
						hintColor.a = 0;
                    }
                }
        }
    }
}
