/*
 * Builds and animates a large bonus-card widget. The constructor lays out a blot tinted by tier,
 * plus an icon and title chosen by the card's type. FadeCardIn, OpenCard and SetCardRotation set
 * state that the per-frame Update turns into perspective rotation, zoom and fade. The rotation
 * angle decides which side shows: between π/2 and 3π/2 the shirt sprite is up and the face content
 * is hidden. OpenCard works once: it grants the bonus through the card, plays a tier sound and
 * runs any per-type opening handler. For collection cards it also animates a progress bar after a
 * short delay.
 */
namespace DB.GUI  {
	using UnityEngine;
	using LanteTra;
	using LanteTra.UI;
	using DB.Cars;
	using DB.Progress.Collections;
    using DB.Cards;
    using DB.Chest;

	public class BigCard_Legacy : TexturedRect {
		/// <summary>
		/// Update only animates fadeIn and openningProcess, and both end in idle. Because notInited
		/// is the default value, Update does nothing until FadeCardIn or OpenCard is called.
		/// </summary>
		enum Routine { notInited, idle, turningToShort, fadeIn, openningProcess }

		/// <summary>
		/// True while the shirt (back) side is displayed. SetCardRotation compares it with the side
		/// the angle calls for and swaps sprites only when the two differ.
		/// </summary>
		bool turned;
		Routine currentRoutine;
		/// <summary>
		/// Normalized 0..1 progress of the current routine, advanced in Update at a speed set per
		/// routine.
		/// </summary>
		float routineProgress;
		Atlas cardsAtlas;
		TexturedRect swoosh, blot, icon;
		Label titleLabel;
		Border borderGlow;
		/// <summary>
		/// Zoom factor passed to every perspective call, so rotation and fading keep whatever zoom
		/// was last set.
		/// </summary>
		float cardZoom;

		public BonusCard cardInfo;

		public bool cardOpend = false;

        /// <summary>
        /// Optional extra step run by OpenCard after the sound. Only the random-chest card sets it.
        /// </summary>
        System.Action openingHandle;
		
		public BigCard_Legacy (BonusCard card) {
			cardsAtlas = Atlas.Get("cards");
			cardInfo = card;

			// The blot is the parent of the icon, so hiding the blot also hides the icon.
			blot = (TexturedRect)new TexturedRect().Style("center:0px;top:0.0315sh;").AppendTo(this);
			titleLabel = (Label)new Label(new Unit(0.047f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
				.SetLineHeight(0.7f)
				.SDF_Effect_DropShadow(new Color(0.7137f, 0.9764f, 1, 0.31f), 0.13f, 0.65f)
				.SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), FontColorFilling.verticalGradient)
				.Style("width:100%;height:0.045sh;top:0.2105sh;").AppendTo(this);

			// The blot tint depends only on tier. A tier not listed here leaves the sprite
			// untinted.
			blot.SetSprite(cardsAtlas["cards.blot"]);
            switch (card.tier) {
                case CardsTier.normal:
                    blot.VertexPaint(BonusCard.blotColor_normal);
                    break;
                case CardsTier.special:
                    blot.VertexPaint(BonusCard.blotColor_special);
                    break;
                case CardsTier.legendary:
                    blot.VertexPaint(BonusCard.blotColor_legendary);
                    break;
            }

            // Each branch loads the icon from the "icon_big" bundle inside a callback, so icon and
            // title are set only when that callback runs. The new icon is appended to the blot.
            switch (card.cardType)
            {
                case CardType.resource:
                    {
                        
                        var resCard = card as ResourceCard;
                        BundleManager.GetBundle("icon_big", (bundle) =>
                        {
                            Texture tex = bundle.GetObject<Texture>("res_" + (int)resCard.resourceId);
                            icon = (TexturedRect)new TexturedRect().SetTexture(tex).Style("width:0.1684sh;height:0.1684sh;").AppendTo(blot);

                            // The card-specific key is preferred. If it is missing, the generic
                            // resource name is used instead.
                            string name = LanteTra.Localization.GetStringOrNull("resource.card." + (int)resCard.resourceId);
                            if (name != null)
                            {
                                titleLabel.SetText(name);
                            }
                            else
                            {
                                titleLabel.SetText(Localization.GetString("resource.name." + (int)resCard.resourceId));
                            }
                        });

                    }
                    break;
                case CardType.silver:
                    {
                        var silverCard = card as SilverCard;
                        BundleManager.GetBundle("icon_big", (bundle) =>
                        {
                            Texture tex = bundle.GetObject<Texture>("silver_1");
                            icon = (TexturedRect)new TexturedRect().SetTexture(tex).Style("width:0.1684sh;height:0.1684sh;").AppendTo(blot);
                            titleLabel.SetText(silverCard.amount.ToString());
                        });
                    }
                    break;
                case CardType.gold:
                    {
                        var goldCard = card as GoldCard;
                        BundleManager.GetBundle("icon_big", (bundle) =>
                        {
                            Texture tex = bundle.GetObject<Texture>("gold_1");
                            icon = (TexturedRect)new TexturedRect().SetTexture(tex).Style("width:0.1684sh;height:0.1684sh;").AppendTo(blot);
                            titleLabel.SetText(goldCard.amount.ToString());
                        });
                    }
                    break;
                case CardType.expa:
                    {
                        var goldCard = card as ExpaCard;
                        BundleManager.GetBundle("icon_big", (bundle) =>
                        {
                            Texture tex = bundle.GetObject<Texture>("expa_1");
                            icon = (TexturedRect)new TexturedRect().SetTexture(tex).Style("width:0.1684sh;height:0.1684sh;").AppendTo(blot);
                            titleLabel.SetText(goldCard.cardType.ToString());
                        });
                    }
                    break;
                case CardType.fuel:
                    {
                        var fuelCard = card as FuelCard;
                        BundleManager.GetBundle("icon_big", (bundle) =>
                        {
                            Texture tex = bundle.GetObject<Texture>("fuel");
                            icon = (TexturedRect)new TexturedRect().SetTexture(tex).Style("width:0.1684sh;height:0.1684sh;").AppendTo(blot);
                            titleLabel.SetText(fuelCard.amount.ToString());
                        });
                    }
                    break;
                case CardType.collection:
                    {
                        // Collection cards are the only type that set isGold and build a progress
                        // bar. Both must happen before the face sprite is chosen after the switch.
                        var collecionCard = card as CollectionItemCard;
                        BundleManager.GetBundle("icon_big", (bundle) =>
                        {
                            Texture tex = bundle.GetObject<Texture>("collection_" + (int)collecionCard.item);
                            icon = (TexturedRect)new TexturedRect().SetTexture(tex).Style("width:0.1684sh;height:0.1684sh;").AppendTo(blot);

                            string name = "collection.card." + (int)collecionCard.item;
                            // Both keys are formatted with the item count. The title font is then
                            // shrunk so the longer text fits.
                            if (Localization.StringExists(name))
                            {
                                titleLabel.SetText(Localization.GetFormatetString(name, collecionCard.count));
                            }
                            else
                            {
                                titleLabel.SetText(Localization.GetFormatetString("collection.name." + (int)collecionCard.item, collecionCard.count));
                            }

                            titleLabel.SetFontSize(new Unit(0.038f, SUnit.screenHeight));
                        });

                        CreateProgressBar(collecionCard);
                        isGold = true;
                    }
                    break;
                case CardType.booster:
                    {
                        var boosterCard = card as BoosterCard;
                        BundleManager.GetBundle("icon_big", (bundle) =>
                        {
                            Texture tex = bundle.GetObject<Texture>("booster_" + (int)boosterCard.boosterID);
                            icon = (TexturedRect)new TexturedRect().SetTexture(tex).Style("width:0.1684sh;height:0.1684sh;").AppendTo(blot);

                            // Same two-step lookup as resource cards: the card key first, then the
                            // generic booster name.
                            string name = Localization.GetStringOrNull("booster.card." + (int)boosterCard.boosterID);
                            if (name != null)
                            {
                                titleLabel.SetText(name);
                            }
                            else
                            {
                                titleLabel.SetText(Localization.GetString("booster.name." + (int)boosterCard.boosterID));
                            }
                            
                        });
                    }
                    break;
                case CardType.skillPoint:
                    {
                        BundleManager.GetBundle("icon_big", (bundle) =>
                        {
                            Texture tex = bundle.GetObject<Texture>("skill_point");
                            icon = (TexturedRect)new TexturedRect().SetTexture(tex).Style("width:0.1684sh;height:0.1684sh;").AppendTo(blot);

                            titleLabel.SetText(Localization.GetString("card.skillpoint"));
                        });
                    }
                    break;

                case CardType.randomChest:
                    {
                        var chestCard = card as ChestRandomCard;
                        BundleManager.GetBundle("icon_big", (bundle) =>
                        {
                            Texture tex = bundle.GetObject<Texture>("chest_random");
                            icon = (TexturedRect)new TexturedRect().SetTexture(tex).Style("width:0.1684sh;height:0.1684sh;").AppendTo(blot);

                            titleLabel.SetText("Ящик");
                        });


                        // Runs later, when OpenCard fires. It swaps the texture of the icon made
                        // by the earlier callback for one matching the chest type and sets a
                        // two-line title in a smaller size. A chest type not listed leaves tex
                        // null.
                        openingHandle = delegate () {
                            Debug.Log("Это процесс для ящика " + chestCard.bonusChest);
                            BundleManager.GetBundle("icon_big", (bundle) =>
                            {
                                Texture tex = null;
                                switch (chestCard.bonusChest.type) {
                                    case ChestType.small:
                                        tex = bundle.GetObject<Texture>("chest_small");
                                        titleLabel.SetText("<* s:0.7;>Малый\nящик</>");
                                        break;
                                    case ChestType.medium:
                                        tex = bundle.GetObject<Texture>("chest_medium");
                                        titleLabel.SetText("<* s:0.7;>Средний\nящик</>");
                                        break;
                                    case ChestType.huge:
                                        tex = bundle.GetObject<Texture>("chest_big");
                                        titleLabel.SetText("<* s:0.7;>Большой\nящик</>");
                                        break;
                                }

                                icon.SetTexture(tex).Style("width:0.1684sh;height:0.1684sh;");
                            });
                        };
                    }
                    break;
            }

			// isGold is read here, after the switch, so a collection card gets the gold face and
			// every other type gets the blue face.
			SetSprite(isGold ? cardsAtlas["cards.face.gold"] : cardsAtlas["cards.face.blue"]);
			PrepareToPerspective();
			// The perspective is set up before the first rotation so later SetPerspectiveRotation
			// calls have a base matrix.
			SetPerspectiveMatrix (Vector3.zero, new Vector4 (1.0f, 1.0f, 0.0f, 0.0f));
			color = new Color (1.0f, 1.0f, 1.0f, 1.0f);
			turned = false;

			// The swoosh is drawn outside the card bounds and stays hidden until SetCardRotation
			// finds the card far enough from edge-on.
			swoosh = (TexturedRect)new TexturedRect().SetSprite(cardsAtlas["cards.swoosh"]).Style("center:0px;middle:0px;height:0.36sh;width:0.08sh;").SetOuter(true).AppendTo(this).Hide();
			cardZoom = 1.0f;
		}

		/// <summary>
		/// Declared here but assigned in the constructor switch; it defaults to false.
		/// </summary>
		bool isGold;
		Element progressHolder;
		Element progressFull;
		Element progressGlow;
		/// <summary>
		/// The fill span for the bar, chosen from the collection item and count. OpenCard clamps
		/// its max to 1.
		/// </summary>
		Range progressRange;

		/// <summary>
		/// The bar starts hidden and appears when SetCardRotation turns the face up. The fill
		/// starts at 50% with zero alpha, and the glow is anchored to the fill's right edge so it
		/// follows the growing width.
		/// </summary>
		void CreateProgressBar(CollectionItemCard card) {
			progressHolder = new StretchHorizontal((Unit)new ScreenHeight(0.0039f))
				.SetSprite(cardsAtlas["progress.back"], new Unit(3))
				.Style("bottom:0.023sh;width:0.19sh;center:0px;")
				.AppendTo(this).Hide();
			progressFull = new StretchHorizontal((Unit)new ScreenHeight(0.0039f))
				.SetSprite(cardsAtlas["progress.front"], new Unit(3))
				.Render_Tint(RMode_TintColor.overlay)
				.Style("width:50%;tint:overlay;color:#fff0;").AppendTo(progressHolder);
			progressGlow = new TexturedRect()
				.SetSprite(cardsAtlas["progress.glow"])
				.Style("right:0px;middle:0px;color:#fff0;")
				.SetOuter(true, null).AppendTo(progressFull);
			
			// Only paints, styling and wheels give a range. Any other item leaves progressRange at
			// its default.
			switch(card.item) {
				case CollectionItemID.paints: progressRange = Paint.GetProgressDelta(card.count); break;
				case CollectionItemID.styling: progressRange = Styling.GetProgressDelta(card.count); break;
				case CollectionItemID.wheels: progressRange = Wheels.GetProgressDelta(card.count); break;
			}
		}

		/// <summary>
		/// Plays a fixed 2-second animation in which three curves, all evaluated at the routine's
		/// progress np, drive the fill width, the fill overlay alpha and the glow alpha.
		/// </summary>
		void AnimateProgress() {
			const float animTime = 2.0f;

			var widthProgress = LanteTra.Tools.Unity.Common.CurveDeserealize("0:0:0:0;0.4405237:0.4883089:2.177098:2.177098;0.85:1:0:0");
			var overlayColor = LanteTra.Tools.Unity.Common.CurveDeserealize("0:0:0:1.254647;0.4:0.5018588:1.254647:0;0.85:0.5018588:0:-3.345724;1:0:-3.345724:-3.333333");
			var glowAlpha = LanteTra.Tools.Unity.Common.CurveDeserealize("0:0:0:3.333333;0.3:1:3.333333:-2.222222;0.39:0.8:-2.222222:1.90022;0.4952509:1:1.90022:-1.907959;0.6021182:0.7961016:-1.907959:1.890017;0.71:1:1.890017:-1.992477;0.8094915:0.8017654:-1.992477:1.462894;0.945:1:1.462894:-18.18182;1:0:-18.18182:-3.345724");
			
			// Declared first as null so the lambda can refer to the routine and stop it.
			ProgressRoutine routine = null;
			routine = new ProgressRoutine(
				(np) => {
					// Stops the animation once the element is removed instead of writing to
					// detached children.
					if(removed) {
						routine.Stop();
						return;
					}
					// The width curve's value is mapped through progressRange, so the fill moves
					// inside that span, and the result is turned into a percentage.
					progressFull.width = (Unit)new Percent(progressRange.GetLerpPosition(widthProgress.Evaluate(np))*100);
					progressFull.color = new Color(1, 1, 1, overlayColor.Evaluate(np));
					progressGlow.color = new Color(1, 1, 1, glowAlpha.Evaluate(np));
				}, animTime
			);

			
			routine.Start();
		}

		/// <summary>
		/// Restarts the fade from zero. Update then fades alpha in and grows the zoom from 0.8 to
		/// 1.0 times cardZoom over about a third of a second (speed 3).
		/// </summary>
		public BigCard_Legacy FadeCardIn () {
			Show();
			routineProgress = 0;
			currentRoutine = Routine.fadeIn;
			return this;
		}

		public BigCard_Legacy OpenCard (CardSource source) {
			// The guard makes repeated calls return without granting the bonus again.
			if(cardOpend) return this;
			cardOpend = true;

            currentRoutine = Routine.openningProcess;
			routineProgress = 0;

			cardsAtlas = Atlas.Get("cards");

			// The glow border sits behind the card (z-index -2) and uses the gold or blue sprite
			// to match the face. Update fades it in during the opening routine.
			borderGlow = (Border)new Border(new Unit(0.042f, SUnit.screenHeight)).SetSprite(isGold ? cardsAtlas["cards.glow.gold"] : cardsAtlas["cards.glow.blue"], new Unit(28)).Style("width:0.302sh;height:0.38sh;center:0px;middle:0px;z-index:-2;").
			PrepareToPerspective().SetOuter().AppendTo(this);

            cardInfo.GetBonus(source);

            PlayOpeningEffect();
            // Only the random-chest card sets openingHandle; for other types this step is skipped.
            if (openingHandle != null)
            {
                openingHandle();
            }

            if (progressHolder != null) {

				// The max is clamped to 1 so the fill never passes 100%. The fill then starts at
				// min, and AnimateProgress is started by a timer 0.7 seconds later.
				if(progressRange.max > 1.0f) {
					progressRange.max = 1.0f;
				}

				progressFull.width = (Unit)new Percent(progressRange.min * 100);
				new Timer(0.7f, AnimateProgress, "BigCard.OpenCard.AnimateProgress");
			}

            return this;
		}

        public void PlayOpeningEffect() {
            // Plays nothing if the sound bundle is absent. Each tier picks its own clip at volume
            // 0.7 with a random pitch between 0.98 and 1.02.
            if (BundleManager.BundleExists("misk-snd")) {
                BundleDescription bundle = BundleManager.GetBundle("misk-snd");
                AudioClip sound;
                float pitch;

                switch (cardInfo.tier) {
                    case DB.Cards.CardsTier.normal:
                        sound = bundle.GetObject<AudioClip>("open.normal");
                        pitch = Random.Range(0.98f, 1.02f);
                        SoundManager.PlayIntarface(sound, 0.7f, false, 0.0f, pitch);
                        break;
                    case DB.Cards.CardsTier.special:
                        sound = bundle.GetObject<AudioClip>("open.special");
                        pitch = Random.Range(0.98f, 1.02f);
                        SoundManager.PlayIntarface(sound, 0.7f, false, 0.0f, pitch);
                        break;
                    case DB.Cards.CardsTier.legendary:
                        sound = bundle.GetObject<AudioClip>("open.legend");
                        pitch = Random.Range(0.98f, 1.02f);
                        SoundManager.PlayIntarface(sound, 0.7f, false, 0.0f, pitch);
                        break;
                }
            }
        }
		
		/// <summary>
		/// The new zoom is applied at once only when idle. It resets the rotation vector to zero,
		/// which is why Update calls SetCardRotation afterwards. During a routine, Update picks up
		/// cardZoom on its next frame.
		/// </summary>
		public BigCard_Legacy SetCardZoom (float zoom) {
			cardZoom = zoom;
			if (currentRoutine == Routine.idle) {
				Vector2 rotationCenter = v2Position + v2Size * 0.5f;
				SetPerspectiveRotation(new PerspectiveParams(rotationCenter, Vector2.zero, 0.0f, cardZoom));
			}
			return this;
		}

		/// <summary>
		/// Setting currentAngle to π keeps later rotation updates on the shirt side.
		/// </summary>
		public BigCard_Legacy TurnToShirt () {
			turned = true;
			SetSprite(cardsAtlas["cards.shirt"]);
			blot.Hide();
			titleLabel.Hide();
			currentAngle = 3.1415925f;
			return this;
		}
		float currentAngle;
		bool swooshShowed = false;
		bool needUpdateAngle;

		/// <summary>
		/// While idle this sets needUpdateAngle so Update re-applies the angle. The angle is
		/// wrapped into 0..2π; for example 7.0 becomes about 0.717, which is below π/2, so the face
		/// shows.
		/// </summary>
		public BigCard_Legacy SetCardRotation (float cardAngle) {
			if (currentRoutine == Routine.idle) {
				needUpdateAngle = true;
			}
			currentAngle = Mathf.Repeat(cardAngle, 6.28318f);
			// Angles strictly between π/2 and 3π/2 mean the back faces the viewer.
			bool shortCard = currentAngle > 1.57079f && currentAngle < 4.71238f;
			if (turned != shortCard) {
				turned = shortCard;
				if (turned) {
					SetSprite(cardsAtlas["cards.shirt"]);
					blot.Hide();
					titleLabel.Hide();
				} else {
					SetSprite(isGold ? cardsAtlas["cards.face.gold"] : cardsAtlas["cards.face.blue"]);
					blot.Show();
					titleLabel.Show();

					// This is where the progress bar first becomes visible, since
					// CreateProgressBar leaves it hidden.
					if (progressHolder != null) {
						progressHolder.Show();
					}
				}
			}
			Vector2 rotationCenter = v2Position + v2Size * 0.5f;
			float c = Mathf.Cos(currentAngle);
			float s = Mathf.Sin(currentAngle);
			SetPerspectiveRotation(new PerspectiveParams(rotationCenter, new Vector2(0, currentAngle), 0.5f, cardZoom));
			// The swoosh shows only when sin is beyond ±0.05, and it is placed on the side given
			// by cos. Its alpha is sin to the eighth power through three squarings; for example
			// 0.9 gives 0.81, then 0.656, then about 0.43, so it fades sharply toward edge-on.
			if (s < -0.05f) {
				if (! swooshShowed) {
					swoosh.Show();
					swooshShowed = true;
				}
				swoosh.center = new Unit(-0.1131f * c, SUnit.screenHeight);
				s *= s;
				s *= s;
				s *= s;
				swoosh.color = new Color(1, 1, 1, s);
			} else if (s > 0.05f) {
				if (! swooshShowed) {
					swoosh.Show();
					swooshShowed = true;
				}
				swoosh.center = new Unit(0.1131f * c, SUnit.screenHeight);
				s *= s;
				s *= s;
				s *= s;
				swoosh.color = new Color(1, 1, 1, s);
			} else if (swooshShowed) {
				swoosh.Hide();
				swooshShowed = false;
			}
			return this;
		}
		
		public override void Update() {
			base.Update();
			Vector2 rotationCenter = v2Position + v2Size * 0.5f;
			switch (currentRoutine) {
				case Routine.fadeIn:
					// Speed 3 finishes the fade in about 0.33 seconds. Progress is clamped to 1 on
					// the frame it switches to idle.
					routineProgress += Time.deltaTime * 3.0f;
					if (routineProgress >= 1) {
						currentRoutine = Routine.idle;
						routineProgress = 1;
					}
					float s = CurvesPrefab.smoothStop.Evaluate(routineProgress);
					Color cColor = new Color(1, 1, 1, s);
					SetPerspectiveRotation(new PerspectiveParams(rotationCenter, new Vector2(0, currentAngle), 0f, (0.8f + s * 0.2f) * cardZoom));
					color = cColor;
				break;
				case Routine.openningProcess:
					// Speed 1.4 gives about 0.71 seconds. The eased value sets zoom to 1 +
					// 0.2·lerp and the angle to π + π·lerp. At lerp 1 the angle is 6.28318, which
					// the wrap turns into 0, so the card finishes face up.
					routineProgress += Time.deltaTime * 1.4f;
					if (routineProgress >= 1) {
						currentRoutine = Routine.idle;
						routineProgress = 1;
					}
					float openningLerp = CurvesPrefab.smoothInertial.Evaluate(routineProgress);
					SetCardZoom(1 + openningLerp * 0.2f);
					SetCardRotation(openningLerp * 3.14159f + 3.14159f);
					borderGlow.color = new Color(1, 1, 1, CurvesPrefab.smoothStart.Evaluate(routineProgress));
				break;
			}
			// Clearing the flag and then calling SetCardRotation sets it again whenever the state
			// is idle. Once triggered in idle, the stored angle is therefore re-applied on every
			// frame.
			if (needUpdateAngle) {
				needUpdateAngle = false;
				SetCardRotation(currentAngle);
			}
		}

        
	}
}
