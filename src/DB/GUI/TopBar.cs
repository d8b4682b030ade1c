/*
 * Builds the top bar that shows the back button, the player level with an experience bar, the
 * silver and gold balances with a bank button, and the selected car's class, rating, name and
 * fuel. The constructor lays out every element and subscribes to car selection, player-state
 * changes and upgrade-installed events, and Remove unsubscribes them. StateChanged animates
 * changes while the bar is visible and otherwise mostly just records them, and ShowAction resyncs
 * the displayed values when the bar is shown again. Tapping the car name opens a keyboard that
 * renames the selected car, polled by a temporary updater.
 */
using UnityEngine;
using DB.Cars;
using DB.Progress;
using DB.Events;
using LanteTra;
using LanteTra.UI;
using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;
using Event = LanteTra.UI.Event;

namespace DB.GUI
{
	public class TopBar : Rect
	{
		#region Прошлые значения
		/// <summary>
		/// Balances last seen by StateChanged, compared with the new value to choose a green flash
		/// for a gain or a red one for a loss or no change.
		/// </summary>
		private int lastSilver;
		private int lastGold;
		#endregion
		#region Контэйнеры
		private TexturedRect backButton;
		private TexturedRect carRatingHolder;
		private TexturedRect fuelHolder;
		private Environment environment;
		#endregion
		#region Имена 
		/// <summary>
		/// Static, so every TopBar shares these counters; each silver or gold change points their
		/// onUpdate at the instance that handled it.
		/// </summary>
		private static Incrementor silverIncrement = new Incrementor(0.5f);
		private static Incrementor goldIncrement = new Incrementor(0.5f);
		private Label silverLabel;
		private Label goldLabel;
		private Label fuelLabel;
		private Label cogsLabel;
		private Label levelLabel;
		private Label carNameLabel;
		private Label carRating;
		private StretchHorizontal levelProgress;
		private LevelProgress lastLevelProgress;
		/// <summary>
		/// Static sprite clip shared by all instances, played on the marker at the end of the
		/// experience bar when experience changes.
		/// </summary>
		private static SpriteClip expaClip = new SpriteClip(0, 4, 0.25f, Resources.Load<Texture>("texture/animTest"), new Vector2(32, 16), 0.0421f.sh(), 0.021f.sh());
		private SpriteAnimator animator;
		private Element middleHolder;
		private Element backLight;
		#endregion
		private Atlas atlas;
		public TopBar(Environment environment, bool desableShop = false)
		{
			this.environment = environment;
			this.atlas = Atlas.Get("shared");
			var font = Font.Get();
			var numberFormat = Helpers.numberFormat;
			this.Style("width:100%;height:0.11sh;z-index:100;").AppendToRoot().SetName("topBar");
			backLight = new TexturedRect().SetSprite(atlas["topbar.light"], SpriteSetMode.textureAndSize ).Style("z-index:1;width:100%;top:0.0sh;").AppendTo(this).SetName("background") as TexturedRect;
			// Material of the background light, reused by the level, currency, middle and ear
			// panels.
			Material lightMaterial = backLight.GetMaterial();
		//Back aviable
			backButton =  new TexturedRect().SetSprite(atlas["topbar.backButton"],SpriteSetMode.textureAndSize).Style("z-index:10;left:0px;").AppendTo(this).SetName("backButton") as TexturedRect;
			// Invisible hit area over the back button; lifting a finger on it calls the
			// environment's Escape.
			new Rect().Style("z-index:11;left:0px;width:0.11sh;height:100%;").AppendTo(this).SetName("backButtonControl").OnFingerUp((s,e)=>{
				this.environment.Escape ();
			});
			var levelPr = new TexturedRect(lightMaterial);
			Element levelHolder = levelPr.SetSprite(atlas["topbar.level"],SpriteSetMode.textureAndSize).Style("z-index:10;left:0.082sh;").AppendTo(this).SetName("level");
			new Label(font, 0.026f.sh(), TextAlign.right, TextVAlign.top).SetLineHeight(1f).SDF_SetThreshold(0.21f, 0.50f).SetText(Localization.GetString("topBar.label.level")).Style("width:0.12sh;height:0.0315sh;top:0.0224sh;left:0sh;z-index:10;").AppendTo(levelHolder);
			levelLabel = new Label(font, 0.032f.sh(), TextAlign.left, TextVAlign.top).SetLineHeight(1f).SDF_SetThreshold(0.15f, 0.45f).SetText(PlayerState.level.ToString()).Style("width:0.12sh;height:0.0315sh;top:0.017sh;left:0.13sh;z-index:10;").AppendTo(levelHolder).SetName("levelNumber") as Label;
			lastLevelProgress = PlayerState.GetLevelProgress();
			Element levelExpaBackground = new StretchHorizontal(0.0026f.sh()).SetSprite(atlas["topbar.expa.back"],2).Style("left:0.028sh;top:0.0618sh;width:0.164sh;").Render_VertexProcessing(RMode_VetrexProcess.morphMatrix).SetMatrixMeshModif(new Vector4(0,0,0.4f)).AppendTo(levelHolder);
			levelProgress = new StretchHorizontal(0.0026f.sh()).SetSprite(atlas["topbar.expa.current"],2).Render_VertexProcessing(RMode_VetrexProcess.morphMatrix).SetMatrixMeshModif(new Vector4(0,0,0.4f)).AppendTo(levelExpaBackground) as StretchHorizontal;
			// Progress is a fraction of the current level scaled to a percentage width, e.g. 0.35
			// gives 35%.
			levelProgress.width = (lastLevelProgress.progress*100).percent();
			
			// Marker attached to the filled bar at its right end; the ping-pong clip below runs
			// for two loops each time it is played.
			new TexturedRect().PrepareAnimator(out this.animator).Style("right:-0.012sh;middle:0px;").AppendTo(levelProgress).SetOuter(levelHolder);
			this.animator.SetAffect(ApriteAnimatorAffect.size).clip = expaClip;
			this.animator.SetLoopMode(SpriteAnimatorLoopMode.pingPong);
			this.animator.Sample();
			this.animator.loopCount = 2;
		//Currency aviable
			Element digitHolder = new TexturedRect(lightMaterial).SetSprite(atlas["topbar.currency"],SpriteSetMode.textureAndSize).Style("z-index:10;right:0.0px;").AppendTo(this).SetName("currency");
			new TexturedRect().SetSprite(atlas["icon.silver.16"],SpriteSetMode.textureAndSize).Style("z-index:3;left:0.0486sh;top:0.0118sh;").AppendTo(digitHolder);
			new TexturedRect().SetSprite(atlas["icon.gold.16"],SpriteSetMode.textureAndSize).Style("z-index:3;left:0.0486sh;top:0.0447sh;").AppendTo(digitHolder);
			this.silverLabel = new Label(font, 0.027f.sh(), TextAlign.right, TextVAlign.top).MakeDynamic().SetLineHeight(1f).SDF_SetThreshold(0.13f, 0.50f).SetText(PlayerState.silver.ToString("N",numberFormat)).Style("width:0.1052sh;height:0.0315sh;top:0.005sh;right:0.09sh;z-index:5;").AppendTo(digitHolder).SetName("silver") as Label;
			// The shared incrementers start from the current balance so later smooth changes count
			// from it.
			silverIncrement.SetValue(lastSilver = PlayerState.silver);
			this.goldLabel = new Label(font, 0.027f.sh(), TextAlign.right, TextVAlign.top).MakeDynamic().SetLineHeight(1f).SDF_SetThreshold(0.13f, 0.50f).SetText(PlayerState.gold.ToString("N",numberFormat)).Style("width:0.1052sh;height:0.0315sh;top:0.037sh;right:0.09sh;z-index:5;color:#f8cb43;").AppendTo(digitHolder).SetName("gold") as Label;
			goldIncrement.SetValue(lastGold = PlayerState.gold);
			Element bank = new TexturedRect().SetSprite(atlas["topbar.bank"],SpriteSetMode.textureAndSize).Style("z-index:3;right:0.0078sh;top:0.0039sh;").AppendTo(digitHolder);
			// With desableShop the bank icon is desaturated and greyed and gets no tap handler;
			// otherwise tapping it opens the gold section of the premium shop.
			if (desableShop) {
				bank.Render_Correction(RMode_Correction.saturation).saturation = 0;
				bank.color = new UnityEngine.Color(0.7f,0.7f,0.7f);
			} else {
				bank.onTap += (e, s) => PremiumShop.Shop.OpenShop(PremiumShop.ShopPartition.gold);
			}
		
			middleHolder = new TexturedRect(lightMaterial).SetSprite(atlas["topbar.middle.body"],SpriteSetMode.textureAndSize).Style("z-index:10;center:0px;width:0.3092sh;top:0sh;").AppendTo(this).SetName("middle") as TexturedRect;
			
		//Car Rating aviable
			Element leftEar = new TexturedRect(lightMaterial).SetSprite(atlas["topbar.middle.left"],SpriteSetMode.textureAndSize).Style("z-index:0;right:100%;").AppendTo(middleHolder).SetName("earLeft").SetOuter();
			carRatingHolder = new TexturedRect().SetSprite(atlas["car.class.a"],SpriteSetMode.textureAndSize).Style("z-index:3;left:0.031sh;top:0.022sh;").AppendTo(leftEar).SetName("pointsHolder") as TexturedRect;
			carRating = new Label(font, 0.027f.sh(), TextAlign.center, TextVAlign.top).MakeDynamic().SetLineHeight(1f).SDF_SetThreshold(0.13f, 0.50f).Style("width:0.0618sh;height:0.0315sh;top:0.019sh;left:0.061sh;z-index:5;").AppendTo(leftEar).SetName("pointsNumber") as Label;
		//fuel aviable
			Element rightEar = new TexturedRect(lightMaterial).SetSprite((DB.Progress.PlayerState.fuel <= 4 ? atlas["topbar.middle.right.red"] : atlas["topbar.middle.right"]),SpriteSetMode.textureAndSize).Style("z-index:0;left:100%;").AppendTo(middleHolder).SetName("earRight").SetOuter();
			fuelHolder = rightEar as TexturedRect;
			new TexturedRect().SetSprite(atlas["icon.fuel"],SpriteSetMode.textureAndSize).Style("z-index:3;left:0.035sh;top:0.025sh;").AppendTo(rightEar);
			this.fuelLabel = new Label(font, 0.027f.sh(), TextAlign.left, TextVAlign.top).MakeDynamic().SetLineHeight(1f).SDF_SetThreshold(0.13f, 0.50f).SetText(string.Format("{0}/{1}",PlayerState.fuel,PlayerState.maxFuel)).Style("width:0.0618sh;height:0.0315sh;top:0.02sh;left:0.07sh;z-index:5;").AppendTo(rightEar).SetName("fuelNumber") as Label;
			rightEar.OnTap((s,e)=>{
				FuelWindow.Open(null);
			});
		//Car Name container
			this.carNameLabel = new Label(font, 0.036f.sh(), TextAlign.center, TextVAlign.top).MakeDynamic().SetLineHeight(1f).SDF_SetThreshold(0.13f, 0.50f).SetText(Localization.GetString("topBar.car.haveNo")).Style("width:100%;height:0.0315sh;top:0.018sh;center:0.0px;z-index:5;").AppendTo(middleHolder).SetName("carName") as Label;
		//Events
			
            Car.onCarSelected += SelectCar;
			PlayerState.onStateChange += StateChanged;
			// Fills the car fields at once when a car is already selected at construction.
			if (Car.selected != null){
				SelectCar(Car.selected);
			}
			// Transparent tap area over the middle 80% of the car panel that starts the rename
			// flow.
			new Rect().Style("width:80%;height:100%;center:0px;z-index:20;").AppendTo(middleHolder).onTap+=RenameTap;
			Manager.onCarUpgradeInstalled+=this.CarUpgradeInstalled;
		}
		public void SwitchToBurger()
		{
			backButton.SetSprite(atlas["topbar.burgerButton"],SpriteSetMode.textureAndSize);
		}
		public void SwitchToBackButton()
		{
			backButton.SetSprite(atlas["topbar.backButton"],SpriteSetMode.textureAndSize);
		}
		private void CarUpgradeInstalled(Cars_UpgradeInstalled evnt)
		{
			// Only refreshes the rating when the upgraded car is the selected one.
			if (evnt.car == Car.selected) {
				var scores = evnt.car.GetCarScores();
				this.carRating.SetText(scores.rating.ToString());
			}
		}
		private void RenameTap(Element pSender, Event pEvent)
		{
			if (Car.selected != null) {
				// The keyboard is polled every frame by an UpdatableObject; the lambda disables
				// its own updater, which is why updater is declared before it is assigned.
				var keyBoard = TouchScreenKeyboard.Open(Car.selected.name);
				UpdatableObject updater = null;
				updater = new UpdatableObject(x => {
					// Stops polling on cancel or once the bar has been removed, leaving the car
					// name unchanged.
					if (keyBoard.wasCanceled || removed){
						updater.Disable();
						return;
					}
					var str = keyBoard.text;
					// Same 17-character limit as the autosalon input field, written back to the
					// keyboard.
					if (str.Length > 17){
						str = str.Substring(0,17);
						keyBoard.text = str;
					}
					// On Done the truncated name is stored on the car, shown and saved with the
					// game progress.
					if (keyBoard.done){
						Car.selected.name = str;
						this.carNameLabel.SetText(Car.selected.name);
						GameProgress.Save();
						updater.Disable();
					}
				});
				updater.Enable();
			}
		}
		public void HideMiddle()
		{
			// Slides the car panel and the background light up to a Top of -0.09 over 0.3 s;
			// ShowMiddle returns both to 0.
			this.middleHolder.Animate(0.3f,CurvesPrefab.smoothStart,new LanteTra.UI.Animations.Top(-0.09f));
			this.backLight.Animate(0.3f,CurvesPrefab.smoothStart,new LanteTra.UI.Animations.Top(-0.09f));
		}
		public void ShowMiddle()
		{
			this.middleHolder.Animate(0.3f,CurvesPrefab.smoothStop,new LanteTra.UI.Animations.Top(0));
			this.backLight.Animate(0.3f,CurvesPrefab.smoothStop,new LanteTra.UI.Animations.Top(0));
		}
		private void SelectCar(Car car)
		{
			// Classes other than A, B and C keep the previous class sprite.
			switch (car.prefab.carClass) {
			case CarClass.A:
				carRatingHolder.SetSprite(atlas["car.class.a"],SpriteSetMode.textureAndSize);
				break;
			case CarClass.B:
				carRatingHolder.SetSprite(atlas["car.class.b"],SpriteSetMode.textureAndSize);
				break;
			case CarClass.C:
				carRatingHolder.SetSprite(atlas["car.class.c"],SpriteSetMode.textureAndSize);
				break;
			}
			var scores = car.GetCarScores();
			this.carRating.SetText(scores.rating.ToString());
			this.carNameLabel.SetText(car.name);
			
		}
		private void UpdateFuelContainer()
		{
			// Uses the red sprite when fuel is 3 or less.
			this.fuelHolder.SetSprite((PlayerState.fuel <= 3 ? atlas["topbar.middle.right.red"] : atlas["topbar.middle.right"]),SpriteSetMode.textureAndSize);
		}
		
		/// <summary>
		/// Unsubscribes all three handlers the constructor added, so a removed bar stops receiving
		/// these events.
		/// </summary>
		public override void Remove()
		{
			base.Remove();
            PlayerState.onStateChange -= StateChanged;
            Car.onCarSelected -= SelectCar;
            Manager.onCarUpgradeInstalled-=this.CarUpgradeInstalled;
		}
		protected override void ShowAction()
		{
			base.ShowAction();
			SetSilver(PlayerState.silver);
			lastSilver = PlayerState.silver;
			SetGold(PlayerState.gold);
			lastGold = PlayerState.gold;
			
			var progress = PlayerState.GetLevelProgress();
			levelProgress.width = (progress.progress*100).percent();
			levelLabel.SetText(PlayerState.level.ToString());
			this.lastLevelProgress = progress;
			if (Car.selected != null){
				SelectCar(Car.selected);
			}
			UpdateFuelContainer();
		}
		void StateChanged(PlayerState.State state)
		{
			switch (state) {
			case PlayerState.State.expa:
				var progress = PlayerState.GetLevelProgress();
				// While hidden only lastLevelProgress is updated; ShowAction later sets the bar
				// width directly.
				if (realVisible) {
					this.animator.Play(0);
					if (progress.current >= progress.maxExpa){
						// expaOneLvl is the experience gained since the last update and partTime
						// the share of it that fills the old level; e.g. last 80, max 100, now 120
						// gives 40 and 0.5, so 0.25 s fills the bar, then it resets to 0, the
						// level label updates and the remaining 0.25 s grows it to the new
						// progress.
						float expaOneLvl = progress.current - lastLevelProgress.current;
						float partTime = (progress.maxExpa - lastLevelProgress.current)/expaOneLvl;
						this.levelProgress.StopAnimation(false);
						this.levelProgress.Animate(0.5f * partTime, delegate {
							this.levelProgress.width=0.percent();
							progress = PlayerState.GetLevelProgress();
							this.lastLevelProgress = progress;
							this.levelLabel.SetText(PlayerState.level.ToString());
							this.levelProgress.Animate(0.5f * (1 - partTime), delegate {
							},new LanteTra.UI.Animations.Width(progress.progress*100));
						},new LanteTra.UI.Animations.Width(100));
					}else{
						// Without a level-up the bar simply grows to the new progress in 0.5 s.
						this.levelProgress.Animate(0.5f, delegate {
						},new LanteTra.UI.Animations.Width(progress.progress*100));
					}
				}
				this.lastLevelProgress = progress;
				break;
			// Nothing to do here; the level label is set during the experience animation and in
			// ShowAction.
			case PlayerState.State.level:
				break;
			case PlayerState.State.silver:
				// The shared incrementer counts the label towards the new balance through
				// SetSilver, while the label is tinted green for a gain and red otherwise; the 0.4
				// s call with no property sits between the tint and the return to white.
				if (realVisible) {
					silverIncrement.SetValueSmooth(PlayerState.silver);
					silverIncrement.onUpdate = SetSilver;
					if (PlayerState.silver > lastSilver){
						this.silverLabel.StopAnimation(false);
						this.silverLabel.Animate(0.2f,new LanteTra.UI.Animations.Color(new UnityEngine.Color(0.5f,1,0.5f)));
						this.silverLabel.Animate(0.4f);
						this.silverLabel.Animate(0.2f,new LanteTra.UI.Animations.Color(UnityEngine.Color.white));
					}else{
						this.silverLabel.StopAnimation(false);
						this.silverLabel.Animate(0.2f,new LanteTra.UI.Animations.Color(new UnityEngine.Color(1,0.5f,0.5f)));
						this.silverLabel.Animate(0.4f);
						this.silverLabel.Animate(0.2f,new LanteTra.UI.Animations.Color(UnityEngine.Color.white));
					}
				}
				// Recorded even while hidden so the next change is compared with the true balance.
				lastSilver = PlayerState.silver;
				break;
			case PlayerState.State.gold:
				if (realVisible) {
					// Same sequence as silver, applied to the gold label and counter.
					goldIncrement.SetValueSmooth(PlayerState.gold);
					goldIncrement.onUpdate = SetGold;
					if (PlayerState.gold > lastGold){
						this.goldLabel.StopAnimation(false);
						this.goldLabel.Animate(0.2f,new LanteTra.UI.Animations.Color(new UnityEngine.Color(0.5f,1,0.5f)));
						this.goldLabel.Animate(0.4f);
						this.goldLabel.Animate(0.2f,new LanteTra.UI.Animations.Color(UnityEngine.Color.white));
					}else{
						this.goldLabel.StopAnimation(false);
						this.goldLabel.Animate(0.2f,new LanteTra.UI.Animations.Color(new UnityEngine.Color(1,0.5f,0.5f)));
						this.goldLabel.Animate(0.4f);
						this.goldLabel.Animate(0.2f,new LanteTra.UI.Animations.Color(UnityEngine.Color.white));	
					}
				}
				lastGold = PlayerState.gold;
				break;
			case PlayerState.State.fuel:
				// The text is updated in both branches; only the green flash depends on
				// visibility, and the ear sprite then follows the new amount.
				if (realVisible) {
					this.fuelLabel.SetText(string.Format("{0}/{1}",PlayerState.fuel,PlayerState.maxFuel));
					this.fuelLabel.StopAnimation(false);
					this.fuelLabel.Animate(0.2f,new LanteTra.UI.Animations.Color(new UnityEngine.Color(0.5f,1,0.5f)));
					this.fuelLabel.Animate(0.4f);
					this.fuelLabel.Animate(0.2f,new LanteTra.UI.Animations.Color(UnityEngine.Color.white));
				}else{
					this.fuelLabel.SetText(string.Format("{0}/{1}",PlayerState.fuel,PlayerState.maxFuel));
				}
				UpdateFuelContainer();
				break;
			case PlayerState.State.maxFuel:
				// A max fuel change only rewrites the text, with no flash or sprite update.
				this.fuelLabel.SetText(string.Format("{0}/{1}",PlayerState.fuel,PlayerState.maxFuel));
				break;
			}
		}
		void SetSilver(int amount)
		{
			// Ignores calls that arrive after removal, since the static incrementers keep pointing
			// at the instance that last handled a change.
			if (this.removed) return;
			this.silverLabel.SetText(amount.ToString("N",Helpers.numberFormat));
		}
		void SetGold(int amount)
		{
			if (this.removed) return;
			this.goldLabel.SetText(amount.ToString("N",Helpers.numberFormat));
		}
		void SetCogs(int amount)
		{
			if (this.removed) return;
			cogsLabel.SetText(amount.ToString("N",Helpers.numberFormat));
		}
	}
}
