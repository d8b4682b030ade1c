/*
 * Full-screen language picker with a flag for each of four language codes, a confirm button and a
 * loaded background texture. The constructor pushes a new UI root and locks the picker's atlas
 * before building the flags, because each flag and the button look up their sprites in that atlas
 * by code. Remove unlocks the atlas and pops the root. Tapping a flag highlights it, greys the
 * previous one and shows the confirm button labelled for that language. Confirming removes the
 * picker, logs a metric, passes the code to the callback and stores it in player preferences under
 * "language".
 */
using LanteTra;
using LanteTra.UI;
using UnityEngine;

using Env = LanteTra.Environment;
using Animations = LanteTra.UI.Animations;


namespace DB.GUI
{
	public class LanguageSelect : TexturedRect
	{
		private System.Action<string> languageSelected;
		private Texture backgroundTexture;

		private Atlas atlas;

		public LanguageSelect(System.Action<string> languageSelected, bool escapeAllow)
		{
			owner.PushRoot();
			this.languageSelected = languageSelected;

			atlas = Atlas.LockTemporary("texture/gui/atlas/language/", "languageSelect");


			Style("z-index:400;width:100%;height:100%;").AppendToRoot();
			CreateLabguageButtons();


			backgroundTexture = Resources.Load<Texture2D>("texture/languageBack");
			// The button starts hidden and appears through the fade in its first Setlanguage call,
			// so it cannot be tapped before a flag is chosen.
			selectButton = new LanguageConfirmButton(SelectionConfirmed).Style("center:0px;bottom:0.05sh").AppendTo(this).Hide() as LanguageSelect.LanguageConfirmButton;


			SetTexture(backgroundTexture);

			// With escapeAllow, the escape key removes the picker without a selection, and the
			// callback is not called.
			if(escapeAllow) {
				Env.current.PushEscapeAction(() => {
					Remove();
					return true;
				});

				this.escapeAllow = escapeAllow;
			}

			Metrics.LogEvent("language", new MetricEventParam("showWindow"));
		}


		void CreateLabguageButtons()
		{
			string[] languages = new string[] { "en", "ru", "fr", "es" };
			float upBorderUnit = 0.12f;
			float partSize = 0.32f;
			float partOffset = 0.25f;

			for(int i = 0; i < languages.Length; i++) {
				string lang = languages[i];
												   
				LanguageFlag flag = new LanguageFlag(lang).AppendTo(this) as LanguageSelect.LanguageFlag;
				flag.onSelect += FlagSelected;

				// Lays the flags out two per row: even indices go left of centre and odd ones
				// right, each row 0.32sh below the previous. For example, index 3 is in row 1 at
				// top 0.12+0.32 = 0.44sh, centred at +0.25sh.
				int line = i/2;
				int sign = (i%2 == 1 ? 1 : -1);

				flag.top = new ScreenHeight(upBorderUnit + partSize*line);
				flag.center = new ScreenHeight(partOffset*sign);
			}
		}

		bool escapeAllow;
		private string selectedLanguage;
		private LanguageFlag selectedFlag;
		private LanguageConfirmButton selectButton;

		void FlagSelected(LanguageFlag sender)
		{
			if(selectedFlag != null) selectedFlag.Deselect();

			selectedFlag = sender;
			selectedLanguage = sender.language;
			selectButton.Setlanguage(selectedLanguage);
			selectedFlag.Select();
		}

		void SelectionConfirmed()
		{
			// Remove comes first, so the picker is torn down before the callback runs; the
			// preference is written last.
			Remove();

			Metrics.LogEvent("language", new MetricEventParam("select", selectedLanguage));

			languageSelected(selectedLanguage);

			PlayerPrefs.SetString("language", selectedLanguage);
			PlayerPrefs.Save();
		}

		public override void Remove()
		{
			base.Remove();
			Atlas.UnlockTemporary("languageSelect");

			// The background texture is unloaded only when the escape option was off.
			if(!escapeAllow)
				Resources.UnloadAsset(backgroundTexture);

			owner.PopRoot();
		}

		class LanguageFlag : LanteTra.UI.Rect
		{
			public string language;
			private bool selected;

			private TexturedRect flag;
			private TexturedRect text;

			public LanguageFlag(string language)
			{
				Atlas atlas = Atlas.Get("languageSelect");

				flag = new TexturedRect()
					.SetSprite(atlas["flag_" + language], SpriteSetMode.textureAndSize)
					.Style("center:0px;top:0px;top:0.01sh;color:#7f7f7f;").AppendTo(this) as TexturedRect;

				text = new TexturedRect()
					.SetSprite(atlas["text_" + language], SpriteSetMode.textureAndSize)
					.Style("center:-0.004sh;bottom:0px;color:#cccccc;").AppendTo(this) as TexturedRect;

				this.language = language;

				Style("width:0.3381sh;height:0.295sh;");

				OnTap((s, e) => {
					// Tapping the already selected flag does nothing, so FlagSelected runs only on
					// a change.
					if(selected) return;

					onSelect(this);
				});
			}

			public event System.Action<LanguageFlag> onSelect;

			public void Select()
			{
				selected = true;

				flag.StopAnimation(false).Animate(0.2f, new Animations.Color(Color.white));
				text.StopAnimation(false).Animate(0.2f, new Animations.Color(Color.white));
			}

			public void Deselect()
			{
				selected = false;

				flag.StopAnimation(false).Animate(0.2f, new Animations.Color(new Color(0.5f, 0.5f, 0.5f)));
				text.StopAnimation(false).Animate(0.2f, new Animations.Color(new Color(0.8f, 0.8f, 0.8f)));
			}
		}

		class LanguageConfirmButton : ButtonShared
		{
			private TexturedRect labelTexture;
			private bool inited;

			public LanguageConfirmButton(System.Action tapAction) : base("", tapAction, TextureSprite.roundBig_Blue)
			{
				label
					.SetFontSize(new Unit(0.058f, SUnit.screenHeight))
					.Style("top:0.0185sh;height:0.1sh;left:-0.03sh;");
				Style("width:0.58sh;height:0.13sh;");
			}

			protected override void CreateAdditionContent()
			{
				base.CreateAdditionContent();
				labelTexture = new TexturedRect().Style("center:0px;middle:0px;z-index:10;")
					.AppendTo(this) as TexturedRect;
			}

			public void Setlanguage(string language)
			{
				// The first call fades in the hidden button; later calls only swap the label
				// sprite.
				if(!inited) {
					inited = true;
					FadeInRecursively(0.3f);
				}

				Atlas atlas = Atlas.Get("languageSelect");
				labelTexture.SetSprite(atlas["button_" + language], SpriteSetMode.textureAndSize);
			}
		}
	}
}
