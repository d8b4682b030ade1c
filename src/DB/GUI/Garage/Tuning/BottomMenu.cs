/*
 * Builds the bottom strip of the tuning screen: four resource slots for the chosen upgrade's
 * costs, an install button showing its price, and a status label. Selecting an element in the
 * parent tree calls SetUpgrade. SetUpgrade either hides the slots and reports the upgrade as
 * installed, or loads the four required resources into the slots and queues show or hide actions
 * on appearingSequence. It then refreshes the button through UpdateInstallButtonState, which also
 * reruns on every global resource-count event. InstallTap checks availability, resources and
 * silver again before it changes any state, then installs, spends, saves and notifies the parent.
 */
using LanteTra;
using LanteTra.UI;
using UnityEngine;
using DB.GUI.Popup;
using DB.GUI.Garage.Tuning;
using DB.Events;

namespace DB.GUI.Garage.Tuning
{
	public class BottomMenu : TexturedRect
	{
		/// <summary>
		/// Slot i always shows field resource_i of the current upgrade, for i from 0 to 3.
		/// </summary>
		private ResourceSlot[] _resourceHolders;
		private ActionSequence appearingSequence;

		private MenuTuningTree parent;
		private UpgradeButton installButton;
		private Label upgradeState;

		/// <summary>
		/// Both fields are set together in SetUpgrade. InstallTap looks the upgrade up again by id,
		/// while the button state reads currentUpgrade.
		/// </summary>
		private int currentUpgradeId;
		private DB.Cars.UpgradeDesc currentUpgrade;

		/// <summary>
		/// Delay passed with each slot action queued on appearingSequence.
		/// </summary>
		private const float appearDelay = 0.05f;

		
		public ResourceSlot[] resourceHolders
		{
			get { return _resourceHolders; }
		}

		public BottomMenu(MenuTuningTree parent)
		{
			// The background takes its size from the atlas sprite. It spans the full width, is
			// pinned to the bottom, and sits at z-index 15.
			Atlas atlas = MenuTuningTree.textureAtlas;

			this.SetSprite(atlas["bottomMenu.back"], SpriteSetMode.textureAndSize)
				.Style("width:100%;height:0.1505sh;bottom:0px;z-index:15;")
				.AppendTo(parent.container);

			// Starts hidden; only UpdateInstallButtonState fades it in, once the upgrade is
			// available and affordable.
			installButton = new UpgradeButton(InstallTap).Style("center:0.3289sh;top:0.0157sh;width:0.39sh;").AppendTo(this).Hide() as UpgradeButton;

			Element resourcePanel = new LanteTra.UI.Rect().Style("width:0.52sh;height:100%;center:-0.32sh;top:0sh;color:#fff1;").AppendTo(this);
			_resourceHolders = new ResourceSlot[4];

            // The flag is read once, at construction. When it is off, every slot ignores events,
            // so tapping a slot cannot open ResourceDescripter.
            var resourceDescripterEnabled = Progress.GameProgress.GetFlag(Progress.ProgressFlag.__Legacy__partition_available_upgrade_styling_wheels);

			for (int i = 0; i < _resourceHolders.Length; i++)
			{
				_resourceHolders[i] = new ResourceSlot((ResourceSlot slot) => {
                    ResourceDescripter.ShowResource(slot.resource.resource, slot.v2Position.x);
				}).AppendTo(resourcePanel) as ResourceSlot;
				// Slots sit 0.1289sh apart; slot 3 starts at 0.3867sh and, being 0.1118sh wide,
				// ends at 0.4985sh, inside the 0.52sh panel.
				_resourceHolders[i].left = new Unit(i * 0.1289f, SUnit.screenHeight);
				_resourceHolders[i].top = new Unit(0.021f, SUnit.screenHeight);
                if (!resourceDescripterEnabled)
                {
                    _resourceHolders[i].IgnoreEvents(true);
                }
			}

			appearingSequence = new ActionSequence(4, false);

			this.parent = parent;

			// This prompt stays until the first selection replaces or hides it.
			upgradeState = new Label(0.055f.hp(), TextAlign.center).SetText(Localization.GetString("menu.tuning.selectItem"), false).SDF_SetThreshold(0.07f, 0.5f).Style("width:1.1sh;center:0px;top:0.038sh;").AppendTo(this) as Label;
			upgradeState.color = new Color(0.6f, 0.6f, 0.6f);

			parent.onElementSelect += SetUpgrade;
			DB.Events.Manager.onResource_CountChanged += ResourceCountChanged;
		}

		void ResourceCountChanged(Resource_CountChanging evnt)
		{
			UpdateInstallButtonState();
		}

		/// <summary>
		/// Every check runs before any mutation, so a failed check leaves the car, resources and
		/// silver unchanged. A silver shortfall opens NeedMoreSilver with the missing amount; for
		/// example, a price of 1500 with 1200 silver passes 300.
		/// </summary>
		void InstallTap()
		{
			if (!DB.Cars.Car.selected.CheckUpgradeAvailable(currentUpgradeId))
				return;

			DB.Cars.UpgradeDesc upgrade = DB.Cars.Car.selected.prefab.GetUpgrade(currentUpgradeId);

			if (!Resource.CheckResource(upgrade.resource_0))
				return;
			if (!Resource.CheckResource(upgrade.resource_1))
				return;
			if (!Resource.CheckResource(upgrade.resource_2))
				return;
			if (!Resource.CheckResource(upgrade.resource_3))
				return;

			if (Progress.PlayerState.silver < upgrade.price)
            {
                new DB.GUI.Popup.NeedMoreSilver(upgrade.price - Progress.PlayerState.silver);
                return;
			}

			// Install, resource deduction, silver payment and Save run in this order, so the saved
			// state includes all of them.
			DB.Cars.Car.selected.InstallUpgrade(currentUpgradeId);

			Resource.Decrement(upgrade.resource_0);
			Resource.Decrement(upgrade.resource_1);
			Resource.Decrement(upgrade.resource_2);
			Resource.Decrement(upgrade.resource_3);

			Progress.PlayerState.AddSilver(-upgrade.price, CurrencyStream.out_car_upgrade_install);
            Progress.GameProgress.Save();

			string soundName = "shared.parton";
            float volume = Random.Range(0.8f, 0.9f);
            float pitch = Random.Range(0.9f, 1.1f);
			SoundManager.PlayIntarface(soundName, volume, false, 0, pitch);

			// Lets the tree refresh after the install.
			parent.UpgradeInstalled(currentUpgradeId);
		}
		
		/// <summary>
		/// On an installed upgrade, the button and all four slots are hidden at once, without
		/// queuing, and a green note is shown. Otherwise each slot gets an Appear queued if its
		/// resource is defined and the slot is hidden, or a Desappear queued if it is undefined and
		/// visible. For example, an upgrade using only resources 0 and 1, after one that used all
		/// four, queues disappears for slots 2 and 3.
		/// </summary>
		public void SetUpgrade(DB.Cars.UpgradeDesc upgrade)
		{
			currentUpgrade = upgrade;
			currentUpgradeId = upgrade.id;
			// The sequence is cleared before any slot actions are queued for this upgrade.
			appearingSequence.Clear();
			bool upgradeInstalled = DB.Cars.Car.selected.GetUpgradeState(currentUpgradeId);
			if (upgradeInstalled)
			{
				installButton.FadeOut(0.2f);

				for (int i = 0; i < _resourceHolders.Length; i++)
				{
					_resourceHolders[i].Desappear();
				}


				upgradeState.SetText(Localization.GetString("menu.tuning.alreadyInstalled"), false)
							.SetAlign(TextAlign.center)
							.SetColor(new Color(0.8f, 1, 0.8f))
							.FadeIn(0.2f);
			}
			else
			{
				_resourceHolders[0].SetResource(upgrade.resource_0);
				_resourceHolders[1].SetResource(upgrade.resource_1);
				_resourceHolders[2].SetResource(upgrade.resource_2);
				_resourceHolders[3].SetResource(upgrade.resource_3);

				if (upgrade.resource_0.resource != ResourceID.undefined)
				{
					if (!_resourceHolders[0].slotVisible)
						appearingSequence.Add(appearDelay, () => {
							_resourceHolders[0].Appear();
						});
				}
				else
				{
					if (_resourceHolders[0].slotVisible)
						appearingSequence.Add(appearDelay, () => {
							_resourceHolders[0].Desappear();
						});
				}
				if (upgrade.resource_1.resource != ResourceID.undefined)
				{
					if (!_resourceHolders[1].slotVisible)
						appearingSequence.Add(appearDelay, () => {
							_resourceHolders[1].Appear();
						});
				}
				else
				{
					if (_resourceHolders[1].slotVisible)
						appearingSequence.Add(appearDelay, () => {
							_resourceHolders[1].Desappear();
						});
				}
				if (upgrade.resource_2.resource != ResourceID.undefined)
				{
					if (!_resourceHolders[2].slotVisible)
						appearingSequence.Add(appearDelay, () => {
							_resourceHolders[2].Appear();
						});
				}
				else
				{
					if (_resourceHolders[2].slotVisible)
						appearingSequence.Add(appearDelay, () => {
							_resourceHolders[2].Desappear();
						});
				}
				if (upgrade.resource_3.resource != ResourceID.undefined)
				{
					if (!_resourceHolders[3].slotVisible)
						appearingSequence.Add(appearDelay, () => {
							_resourceHolders[3].Appear();
						});
				}
				else
				{
					if (_resourceHolders[3].slotVisible)
						appearingSequence.Add(appearDelay, () => {
							_resourceHolders[3].Desappear();
						});
				}

				UpdateInstallButtonState();
			}
		}

		/// <summary>
		/// All four resources are checked, and any single shortfall makes enough false.
		/// Availability is tested first, so an unavailable upgrade shows notAvailable whatever the
		/// stock. Available and enough shows the button with its price and hides the label.
		/// Available but short shows notEnoughResources, right-aligned and tinted red.
		/// </summary>
		void UpdateInstallButtonState()
		{
			bool enough = true;
			if (!Resource.CheckResource(currentUpgrade.resource_0))
				enough = false;
			if (!Resource.CheckResource(currentUpgrade.resource_1))
				enough = false;
			if (!Resource.CheckResource(currentUpgrade.resource_2))
				enough = false;
			if (!Resource.CheckResource(currentUpgrade.resource_3))
				enough = false;
			bool available = DB.Cars.Car.selected.CheckUpgradeAvailable(currentUpgradeId);
			if (available)
			{
				if (enough)
				{
					installButton.FadeIn(0.2f);
					installButton.SetPrice(currentUpgrade.price);
					upgradeState.Hide();
				}
				else
				{
					installButton.FadeOut(0.2f);
					upgradeState.SetText(Localization.GetString("menu.tuning.notEnoughResources"), false)
								.SetAlign(TextAlign.right)
								.SetColor(new Color(1, 0.8f, 0.8f))
								.FadeIn(0.2f);
				}
			}
			else
			{
				installButton.FadeOut(0.2f);
				upgradeState.SetText(Localization.GetString("menu.tuning.notAvailable"), false)
							.SetAlign(TextAlign.right)
							.SetColor(new Color(1, 0.8f, 0.8f))
							.FadeIn(0.2f);
			}
		}

		/// <summary>
		/// Detaches from the global event manager, so the handler no longer runs after removal.
		/// </summary>
		public override void Remove()
		{
			base.Remove();
			appearingSequence.Remove();
			DB.Events.Manager.onResource_CountChanged -= ResourceCountChanged;
		}
	}


	/// <summary>
	/// Install button: a gear icon and a silver icon sit left of a left-aligned price label, and
	/// both icons turn black while highlighted.
	/// </summary>
	public class UpgradeButton : ButtonShared
	{
		TexturedRect iconGear;
		TexturedRect iconSilver;

		public UpgradeButton(System.Action tapAction) : base(string.Empty, tapAction, TextureSprite.roundBig)
		{
			height = 0.1276f.hp();
			label.SetAlign(TextAlign.left);
			label.Style("width:0.171sh;left:0.175sh;top:0.017sh;");
			label.SetFontSize(0.07f.hp());
		}

		public void SetPrice(int price)
		{
			// Uses the "N" format specifier, so group separators and decimal digits come from
			// Helpers.numberFormat.
			label.SetText(price.ToString("N", Helpers.numberFormat), false);
		}

		protected override void CreateAdditionContent()
		{
			base.CreateAdditionContent();
			var atlas = MenuTuningTree.textureAtlas;

			// The gear sits at 0.03sh and the silver icon at 0.111sh, both left of the label,
			// which starts at 0.175sh.
			iconGear = new TexturedRect().SetSprite(atlas["button.icon"], SpriteSetMode.textureAndSize)
				.Style("middle:0px;left:0.03sh;z-index:5;")
				.AppendTo(this) as TexturedRect;

			iconSilver = new TexturedRect().SetSprite(Atlas.Get("shared")["icon.silver.45"], SpriteSetMode.textureAndSize)
				.Style("middle:0px;left:0.111sh;z-index:5;")
				.AppendTo(this) as TexturedRect;
		}

		protected override void HiglightOn()
		{
			base.HiglightOn();

			// Any running animation on each icon is stopped first, then the icon tints to black
			// over 0.07 s; HiglightOff mirrors this back to white.
			iconGear.StopAnimation(false).Animate(0.07f, new LanteTra.UI.Animations.Color(Color.black));
			iconSilver.StopAnimation(false).Animate(0.07f, new LanteTra.UI.Animations.Color(Color.black));
		}

		protected override void HiglightOff()
		{
			base.HiglightOff();

			iconGear.StopAnimation(false).Animate(0.07f, new LanteTra.UI.Animations.Color(Color.white));
			iconSilver.StopAnimation(false).Animate(0.07f, new LanteTra.UI.Animations.Color(Color.white));
		}
	}
}
