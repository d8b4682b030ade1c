/*
 * Runs the full-screen chest-opening sequence, freezing the scene behind the UI, animating a 3D
 * chest, fanning its cards toward the camera, then revealing them one per tap. The constructor
 * builds everything, and the sound-bundle callback starts the chest animation. From then on Update
 * advances a single Routine state machine, with routineProgress as the elapsed time of the current
 * phase. Taps call GetNextCard, which only acts in card_readyToOpen, so input during an animation
 * is dropped. After the last card, rewards run, then Remove tears down every object, atlas and
 * bundle and raises onComplited. The three small Particles subclasses instantiate prefabs held in
 * a shared static field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DB.Cards;
using DB.Chest;
using DB.Activty;
using LanteTra;
using LanteTra.UI;
using LanteTra.Tools.Unity;
using Animation = UnityEngine.Animation;

namespace DB.GUI.Chests
{
    public class ChestOpening_Legacy : TexturedRect
    {
		/// <summary>
		/// Phases in the order Update walks them: idle until sounds load, openPhase_1 and
		/// openPhase_2 for the chest and the card fan, then a loop of card_opening_phase_1 →
		/// card_opening_phase_2 → idle → card_readyToOpen for each card.
		/// </summary>
		enum Routine
		{
		    idle,
		    openPhase_1,
		    openPhase_2,
		    card_prepare,
		    card_opening_phase_1,
		    card_opening_phase_2,
		    card_readyToOpen
		}
		
		Routine routine;
		/// <summary>
		/// Seconds spent in the current phase; every phase change resets it to 0.
		/// </summary>
		float routineProgress;
		
		Chest.Chest chest;
		public event Action onComplited;
		
		MainGameCamera environmentCamera;
		GameObject cameraHolder;
		Transform cameraTransform;
		GameObject chestGO;
		List<BonusCard> cards;
		Animation chestAnimation;
		Element container;
		
		
		Vector3 cameraPositionStart;
		Vector3 cameraPositionEnd;
		
		Quaternion cameraRotationStart;
		Quaternion cameraRotationEnd;
		
		
		/// <summary>
		/// cardsPositionEnd and cardsRotationEnd hold one entry per card, giving each card's
		/// resting place in the fan.
		/// </summary>
		Vector3 cardsPositionStart; Vector3 cardsPositionMiddle; Vector3 cardOpeningPosition; Vector3[] cardsPositionEnd;
		Quaternion cardsRotationStart; Quaternion cardOpeningRotation; Quaternion[] cardsRotationEnd;
		
		GameObject[] cardsGO;
		Transform[] cardsTransform;
		AnimationCurve angleByCount;
		
		LanteTra.UI.Particles cardSmokeParticles;
		LanteTra.UI.Particles cardSparksParticles;
		
		GameObject swooshGO;
		GameObject windGO;
		Transform swooshTransform;
		ParticleSystem swooshPS;
		AnimationCurve swooshRatio;
		
		Element infoHolder;
		Element[] infoRow;
		Label[] infoValue;
		Label continueLabel;
		
		BundleDescription soundBandle;
		
		/// <summary>
		/// Order matters here: the card list is created and reported first, the scene is captured
		/// before the overlay is added, and all 3D objects exist before the sound callback can
		/// start the animation.
		/// </summary>
		public ChestOpening_Legacy(Chest.Chest chest, Action onComplited)
		{
		    current = this;
		    this.chest = chest;
		    
		    cards = chest.CreateContent();
			Events.Manager.Chest_OpeningProcessing(chest, cards);
		    
		    environmentCamera = LanteTra.Environment.current.GetCamera();
		    // The frozen frame becomes this element's own texture, and the environment camera
		    // stops rendering until Remove calls ContinueRendering.
		    RenderTexture background = environmentCamera.CaptureScreenAndStopRendering(0);
		    Atlas atlasShared = Atlas.Get("shared");
		    // Locked for the lifetime of this screen and released by
		    // Atlas.UnlockTemporary("cards") in Remove.
		    Atlas cardsAtlas = Atlas.LockTemporary("texture/gui/atlas/cards/", "cards");
		    
		    SetTexture(background).Style("width:100%;height:100%;pixel-correction:1;").AppendToRoot();
		    
				AtlasSprite screenTexture = atlasShared["screen.shader"];
				// Tiled overlay above the frozen background; all later UI (info rows, continue
				// label, the big card, rewards) is appended to this container.
				container = new TileTextureRect().SetTexture(screenTexture.texture, screenTexture.uv, new Vector2(100, 70), Vector2.zero).Style("width:100%;height:100%;z-index:10;").AppendTo(this);
		    
		    
		    BundleManager.LoadBundle("textures/gui/bmp_icons_big", "icon_big");
		    
		    chestGO = GameObject.Instantiate(Resources.Load("models/chest/chest_" + chest.chestModel)) as GameObject;
		    Transform chestTransform = chestGO.GetComponent<Transform>();
		    chestTransform.position = Vector3.zero;
		    chestAnimation = chestTransform.Find("chest").gameObject.GetComponent<Animation>();
		    
		    // The chest stays idle, with its animation stopped, until the sound bundle has loaded.
		    routine = Routine.idle;
		    chestAnimation.Stop();
		    
		    // Extra camera drawn over the main one: it clears only depth, so the 3D chest and
		    // cards render on top of the captured screen.
		    cameraHolder = new GameObject("ChestCamera");
		    Camera camera = cameraHolder.AddComponent<Camera>();
		    camera.cullingMask = int.MinValue;
		    camera.clearFlags = CameraClearFlags.Depth;
		    camera.nearClipPlane = 0.05f;
		    camera.eventMask = 0;
		    camera.fieldOfView = 45;
		    camera.depth = 12;
		    
		    cameraPositionStart = new Vector3(4.229f, 2.89f, 9.527f);
		    cameraPositionEnd = new Vector3(4.229f, 13.45f, 9.527f);
		    
		    cameraRotationStart = Quaternion.Euler(8.639f, -154.588f, -1.329f);
		    // Start and end rotations are equal, so the camera only rises in height during
		    // openPhase_2 while its rotation stays fixed.
		    cameraRotationEnd = Quaternion.Euler(8.639f, -154.588f, -1.329f);
		    
		    cameraTransform = cameraHolder.transform;
		    cameraTransform.localPosition = cameraPositionStart;
		    cameraTransform.localRotation = cameraRotationStart;
		    
		    cardsPositionStart = new Vector3(1.23f, 1.0f, -0.047f);
		    cardsPositionMiddle = new Vector3(3.28f, 5.8f, -0.8f);
		    cardOpeningPosition = new Vector3(0.883f, 11.019f, 2.174f);
		    
		    cardsRotationStart = Quaternion.Euler(270f, 90f, 0f);
		    
		    cardOpeningRotation = Quaternion.Euler(358.5f, 115.4f, 0f);
			Vector3 cardsMovePoint = new Vector3(-3.137f, 10.71f, 2.526f);
		    // Direction opposite the camera's forward axis, used both to stack the fanned cards
		    // along the view line and to orient them.
		    Vector3 vLookInPoint = cameraRotationEnd * new Vector3(0f, 0f, -1f);
		    Vector3 vUpPoint = cameraRotationEnd * new Vector3(0f, 1f, 0f);
		    Quaternion qLookTransform = Quaternion.LookRotation(vLookInPoint, vUpPoint);
		    
		    int cardCount = cards.Count;
		    cardsGO = new GameObject[cardCount];
		    cardsTransform = new Transform[cardCount];
		    cardsPositionEnd = new Vector3[cardCount];
		    cardsRotationEnd = new Quaternion[cardCount];
		    
		    // Curve evaluated at the card count to set the total fan angle in degrees after
		    // scaling by 50.
		    angleByCount = Common.CurveDeserealize("0.9911077:0.004928429:0.004995059:0.004995059;2:0.1732426:0.3302157:0.3302157;10:1:0.03381388:0.03381388");
		    
		    float maxDelta = angleByCount.Evaluate(cardCount) * 50f;
		    float halfDelta = maxDelta / 2f;
		    // Cards spread evenly from -halfDelta to +halfDelta; for example, if maxDelta were 20
		    // with 3 cards, the angles would be -10, 0 and 10. A single card gets ratioDelta 0 and
		    // sits at -halfDelta.
		    float ratioDelta = cardCount > 1 ? maxDelta / ((float)(cardCount - 1)) : 0f;
		    for(int i = 0; i < cardCount; i++)
		    {
		        GameObject cardGO = GameObject.Instantiate(Resources.Load("models/chest/card")) as GameObject;
		        Transform cardTransform = cardGO.transform;
		        
		        cardsGO[i] = cardGO;
		        cardsTransform[i] = cardTransform;
		        // Earlier cards sit farther along vLookInPoint; with 3 cards the offsets are 0.24,
		        // 0.16 and 0.08.
		        cardsPositionEnd[i] = cardsMovePoint + vLookInPoint * (0.08f * (cardCount - i));
		        cardsRotationEnd[i] = qLookTransform * Quaternion.Euler(0, 0, -halfDelta + ratioDelta * i);
		        
		        // Cards start as a vertical stack inside the chest, each 0.04 lower than the
		        // previous one.
		        cardTransform.localPosition = cardsPositionStart + new Vector3(0f, -0.04f * i, 0f);
		        cardTransform.localRotation = cardsRotationStart;
		    }
		    
		    swooshGO = GameObject.Instantiate(Resources.Load("models/chest/card_swoosh")) as GameObject;
		    swooshTransform = swooshGO.transform;
		    swooshPS = swooshGO.GetComponent<ParticleSystem>();
		    // Emission starts at zero and is driven each frame by swooshRatio while a card flies
		    // to the opening position.
		    swooshPS.emissionRate = 0;
		    swooshRatio = Common.CurveDeserealize("0.4:0:135.7129:135.7129;1:60:1:1");
		    
		    windGO = GameObject.Instantiate(Resources.Load("models/chest/wind")) as GameObject;
		    // Placed at the screen centre in GUI coordinates and hidden; GetNextCard shows it for
		    // 0.7 s each time a previous card is dismissed.
		    windGO.transform.localPosition = new Vector3(LanteTra.UI.GUI.active.screenWidth * 0.5f, LanteTra.UI.GUI.active.screenHeight * 0.5f, 0.5f);
		    windGO.SetActive(false);
		    
			this.onComplited += onComplited;
			
			RewardAction.EnableRewards();
			
			// Three rows (type, tier, count) are created hidden; PlaceCard fills them in and
			// slides them in, and HideCardInfo slides them out.
			infoHolder = new LanteTra.UI.Rect().Style("height:0.26sh;width:0.63sh;top:0.37sh;center:-0.025sh;").AppendTo(container);
			
			AtlasSprite titleBack = atlasShared["title.background"];
				
			infoRow = new Element[3];
			infoValue = new Label[3];
			
			Element row = new LanteTra.UI.Rect().Style("width:100%;height:0.0644sh;top:0px;pixel-correction:0,0.05,0,0.05#sh;").AppendTo(infoHolder).Hide();
			infoValue[0] = new Label(new Unit(0.055f, SUnit.screenHeight), TextAlign.left, TextVAlign.top, null)
				.SetText("- - -", false)
				.SetColorFilling(Color.white, FontColorFilling.solid)
				.Style("top:0.004sh;height:0.06sh;width:100%;")
				.AppendTo(row).FadeIn(0.3f) as Label;
				
			infoRow[0] = row;
				
			row = new LanteTra.UI.Rect().Style("width:100%;height:0.0644sh;middle:0px;pixel-correction:0,0.05,0,0.05#sh;").AppendTo(infoHolder).Hide();
			infoValue[1] = new Label(new Unit(0.055f, SUnit.screenHeight), TextAlign.left, TextVAlign.top, null)
				.SetText("- - -", false)
				.SetColorFilling(Color.white, FontColorFilling.solid)
				.Style("top:0.004sh;height:0.06sh;width:100%;")
				.AppendTo(row).FadeIn(0.3f) as Label;
				
			infoRow[1] = row;
			
			row = new LanteTra.UI.Rect().Style("width:100%;height:0.0644sh;bottom:0px;pixel-correction:0,0.05,0,0.05#sh;").AppendTo(infoHolder).Hide();
			infoValue[2] = new Label(new Unit(0.055f, SUnit.screenHeight), TextAlign.left, TextVAlign.top, null)
				.SetText("- - -", false)
				.SetColorFilling(Color.white, FontColorFilling.solid)
				.Style("top:0.004sh;height:0.06sh;width:100%;")
				.AppendTo(row).FadeIn(0.3f) as Label;
				
			infoRow[2] = row;
			
			// Shown on the first PlaceCard; its text is switched to the close string before the
			// last card.
			continueLabel = new Label(new Unit(0.05f, SUnit.screenHeight), TextAlign.center, TextVAlign.top, null)
				.SetText(Localization.GetString("chests.nextCard"), false)
				.Style("bottom:0.05sh;height:0.06sh;width:100%;color:#7770;")
				.AppendTo(container).FadeIn(0.3f).Hide() as Label;
			
			// The callback stores the bundle before calling ResourcesLoad, because ResourcesLoad
			// and every later sound call read soundBandle.
			BundleManager.LoadBundle("sound/snd-misc", "misk-snd", delegate(BundleDescription b) { soundBandle = b; ResourcesLoad(); });
		}
		
		/// <summary>
		/// Entry into the animated sequence: starts the chest's animation together with the 1.3 s
		/// openPhase_1 timer.
		/// </summary>
		void ResourcesLoad()
		{
		    chestAnimation.Play();
		    routine = Routine.openPhase_1;
		    routineProgress = 0;
		    
		    SoundManager.PlayIntarface(soundBandle.GetObject<AudioClip>("chest_open"), 0.7f);
		}
		
		/// <summary>
		/// Undoes everything the constructor acquired: resumes the environment camera, destroys all
		/// created GameObjects, releases the cards atlas and both bundles, and clears the static
		/// current.
		/// </summary>
		public override void Remove()
		{
		    base.Remove();
		    
		    current = null;
		    
		    environmentCamera.ContinueRendering();
		    
		    foreach(GameObject cardGO in cardsGO)
		        GameObject.Destroy(cardGO);
		        
		    GameObject.Destroy(windGO);
		    GameObject.Destroy(swooshGO);
		    
		    GameObject.Destroy(cameraHolder);
		    GameObject.Destroy(chestGO);
		    
		    Atlas.UnlockTemporary("cards");
		    BundleManager.UnloadBundle("icon_big");
			
			CardSmokeParticles.ReleasePrefab();
			CardSparksParticles.ReleasePrefab();
			
			BundleManager.UnloadBundle("misk-snd");
		}
		
		
		/// <summary>
		/// Points to the live instance from construction until Remove.
		/// </summary>
		public static ChestOpening_Legacy current;
		
		/// <summary>
		/// Index of the next card to reveal; it is incremented at the end of card_opening_phase_2,
		/// so it equals cards.Count once every card has been shown.
		/// </summary>
		int currentCardID;
		BigCard cardCurrent;
		
		/// <summary>
		/// Tap handler and the first-card trigger. It either finishes the whole sequence or starts
		/// flying the next card and clears the previous one.
		/// </summary>
		void GetNextCard()
		{
		    // Makes taps during any animation, or during the 0.2 s delay after a reveal, do
		    // nothing.
		    if(routine != Routine.card_readyToOpen)
		        return;
		        
		    // All cards have been revealed: the tap handler is removed first so extra taps cannot
		    // re-enter, and Remove and onComplited run only after the rewards have finished
		    // executing.
		    if(currentCardID == cards.Count)
		    {
		        // complite
		        OnTap_Remove(TapAction);
				
				RewardAction.ExecuteRewards(container, delegate {
				
					RewardAction.DesableRewards();
		            Remove();
		            
		            if(onComplited != null)
		                onComplited();
		        });
		        
		        return;
		    }
		    
		    // About to show the final card, so the prompt changes to the close text.
		    if(currentCardID == (cards.Count - 1))
		    {
		        continueLabel.SetText(Localization.GetString("chests.close"));
		    }
		    
		    routine = Routine.card_opening_phase_1;
		    swooshPS.Play();
		    routineProgress = 0;
		    
		    
		    // Clears the card revealed by the previous tap: particles are detached so they can
		    // fade out on their own, sparks get a final burst of 15, and the wind effect plays for
		    // 0.7 s.
		    if(cardCurrent != null)
		    {
		            cardSmokeParticles.Stop().DetachParticles(4);
		            cardSparksParticles.Emit(15).Stop().DetachParticles(4);
		            
		            cardCurrent.Remove();
		            
		            windGO.SetActive(true);
                    new LanteTra.Timer(0.7f, delegate { windGO.SetActive(false); }, "ChestOpening.GetNextCard");
		            
                    cardCurrent = null;
		    }
		    
		    HideCardInfo();
		    
		    
		    SoundManager.PlayIntarface(soundBandle.GetObject<AudioClip>("card_next"), 0.6f, false, 0, UnityEngine.Random.Range(0.97f, 1.03f));
		}
		
		/// <summary>
		/// Fills the three info rows from the card and staggers their slide-in 0.08 s apart. Each
		/// row moves from left 0.13sh to 0 while fading to opaque white. A card type or tier
		/// outside the listed cases leaves that row's previous text.
		/// </summary>
		void PlaceCard(BonusCard card)
		{
		    if(!continueLabel.realVisible)
		        continueLabel.FadeIn(0.3f);
		    
		    switch(card.cardType)
		    {
		        case CardType.gold:     infoValue[0].SetText("<* c:aaa;s:0.75;o:0.3;>"+Localization.GetString("chests.card.type")+"</> "+Localization.GetString("card.type.gold"));     break;
		        case CardType.silver:   infoValue[0].SetText("<* c:aaa;s:0.75;o:0.3;>"+Localization.GetString("chests.card.type")+"</> "+Localization.GetString("card.type.silver"));   break;
		        case CardType.booster:  infoValue[0].SetText("<* c:aaa;s:0.75;o:0.3;>"+Localization.GetString("chests.card.type")+"</> "+Localization.GetString("card.type.booster"));  break;
		        case CardType.resource: infoValue[0].SetText("<* c:aaa;s:0.75;o:0.3;>"+Localization.GetString("chests.card.type")+"</> "+Localization.GetString("card.type.resource")); break;
		    }
		    
		    switch(card.tier)
		    {
		        case CardsTier.normal:      infoValue[1].SetText("<* c:aaa;s:0.75;o:0.3;>"+Localization.GetString("chests.card.tier")+"</> "+Localization.GetString("card.tier.normal"));                          break;
		        case CardsTier.special:     infoValue[1].SetText("<* c:aaa;s:0.75;o:0.3;>"+Localization.GetString("chests.card.tier")+"</> <* c:09f;>"+Localization.GetString("card.tier.special")+"</>");     break;
		        case CardsTier.legendary:   infoValue[1].SetText("<* c:aaa;s:0.75;o:0.3;>"+Localization.GetString("chests.card.tier")+"</> <* c:f0a;>"+Localization.GetString("card.tier.legendary")+"</>");   break;
		    }
		    
		    infoValue[2].SetText("<* c:aaa;s:0.75;o:0.3;>"+Localization.GetString("chests.card.count")+"</> "+card.count);
		    
		    float stepDelay = 0.08f;
		    float stepTiming = 0.3f;
		    ActionSequence seq = new ActionSequence(5);
		    for(int i = 0; i < infoRow.Length; i++)
		    {
		        // The loop index is copied so each delayed delegate captures its own row index.
		        int id = i;
		        seq.Add(stepDelay * i, delegate{
		            Element row = infoRow[id];
		            row.Show().Style("left:0.13sh;").Animate(stepTiming, CurvesPrefab.smoothStop, new LanteTra.UI.Animations.Color(1,1,1,1), new LanteTra.UI.Animations.Left(0));
		            row.firstChild.FadeIn(stepTiming);
		        });
		    }
		}
		
		/// <summary>
		/// Reverse of PlaceCard: rows slide to -0.05 and fade out 0.12 s apart, and each row is
		/// hidden once its animation ends.
		/// </summary>
		void HideCardInfo()
		{
		    float stepDelay = 0.12f;
		    float stepTiming = 0.21f;
		    ActionSequence seq = new ActionSequence(5);
		    for(int i = 0; i < infoRow.Length; i++)
		    {
		        int id = i;
		        seq.Add(stepDelay * i, delegate{
		            Element row = infoRow[id];
		            row.Animate(stepTiming, CurvesPrefab.smoothStart, delegate { row.Hide(); }, new LanteTra.UI.Animations.Left(-0.05f));
		            row.firstChild.FadeOut(stepTiming);
		        });
		    }
		}
		
		/// <summary>
		/// Seconds of stagger between consecutive cards, used both for the take sounds and for the
		/// offsets along the fan animation's timeline.
		/// </summary>
		const float cardFlyDelay = 0.09f;
		
		public override void Update()
		{
		    base.Update();
		    
		    switch(routine)
		    {
		        // Waits 1.3 s for the chest lid animation, then moves to openPhase_2 and queues
		        // one card_take sound per card.
		        case Routine.openPhase_1:
                    routineProgress += Time.deltaTime;
                    float k = routineProgress / 1.3f;
                    if(k >= 1)
                    {
                        routineProgress = 0;
		                routine = Routine.openPhase_2;
		                
		                ActionSequence seq = new ActionSequence(cardsTransform.Length);
		                AudioClip clip = soundBandle.GetObject<AudioClip>("card_take");
		                for(int i = 0; i < cardsTransform.Length; i++)
		                {
		                    int id = i;
		                    seq.Add(cardFlyDelay, delegate{
		                        // Volume falls with the card index: id 0 gives 0.5 and id 8 or
		                        // above gives 0.35, because Mathf.Lerp clamps its factor.
		                        float volume = Mathf.Lerp(1, 0.7f, id / 8f) * 0.5f;
		                        SoundManager.PlayIntarface(clip, volume, false, 0, UnityEngine.Random.Range(0.98f, 1.02f));
		                    });
		                }
                    }
                    break;
		        
		        // The timeline runs to 1 + 0.09 × card count seconds so the last card, which
		        // starts latest, also completes; with 5 cards it ends at 1.45.
		        case Routine.openPhase_2:
                    routineProgress += Time.deltaTime;
                    float l = routineProgress / 1.0f;
                    if(l >= (1f + cardFlyDelay * cardsTransform.Length))
                    {
                        l = 1f + cardFlyDelay * cardsTransform.Length;
                        routine = Routine.card_readyToOpen;
		                OnTap(TapAction);
		                
		                // The particle prefabs have to be loaded before GetNextCard starts the
		                // first card, because the particle constructors that follow use them
		                // through InitGO.
		                CardSmokeParticles.PreloadPrefab();
		                CardSparksParticles.PreloadPrefab();
		                GetNextCard();
                    }
                    
		            // Vector3.Lerp and Quaternion.Slerp clamp t, so the camera stops at its end
		            // pose at l = 1 while the later cards keep moving.
		            cameraTransform.localPosition = Vector3.Lerp(cameraPositionStart, cameraPositionEnd, l);
		            cameraTransform.localRotation = Quaternion.Slerp(cameraRotationStart, cameraRotationEnd, l);
		            
		            for(int i = 0; i < cardsTransform.Length; i++)
		            {
		                // Card i starts 0.09 × i seconds after card 0; its ratio is clamped to
		                // 0..1 before easing.
		                float cardRatio = l - cardFlyDelay * i;
		                if(cardRatio > 1) cardRatio = 1;
		                if(cardRatio < 0) cardRatio = 0;
		                cardRatio = LanteTra.Math.Interpolation.HermiteCubicSimple(0, 0, cardRatio);
		                
		                Transform cardTransform = cardsTransform[i];
		                // Lerping between two lerps gives a curved path that bends toward
		                // cardsPositionMiddle on the way from the chest to the card's fan slot.
		                cardTransform.localPosition = Vector3.Lerp(Vector3.Lerp(cardsPositionStart, cardsPositionMiddle, cardRatio), cardsPositionEnd[i], cardRatio);
		                cardTransform.localRotation = Quaternion.Slerp(cardsRotationStart, cardsRotationEnd[i], cardRatio);
		            }
                    break;
		        
		        // Over 0.5 s the current 3D card moves from its fan slot to cardOpeningPosition
		        // with the swoosh trailing it. When the time is up, it is swapped for a 2D
		        // BigCard.
		        case Routine.card_opening_phase_1:
                    routineProgress += Time.deltaTime;
                    float m = routineProgress / 0.5f;
                    if(m > 1)
                    {
                        routineProgress = 0;
                        routine = Routine.card_opening_phase_2;
                        // Deferred to before the next update. The 3D card is hidden and replaced
                        // by a BigCard, with smoke behind it and sparks in front of it through
                        // render queues 3005, 3010 and 3015.
                        LanteTra.Application.ExecuteBeforeUpdate(delegate {
                        
							BonusCard card = cards[currentCardID];
							cardCurrent = new BigCard(card).Style("z-index:50;center:0px;middle:0px;").AppendTo(container) as BigCard;
							cardCurrent.SetCardRotation(1.4f).SetCardZoom(1.29f);
							cardsGO[currentCardID].SetActive(false);
							cardCurrent.renderQueue = 3010;
							
							cardSmokeParticles = new CardSmokeParticles();
							
							cardSmokeParticles.Style("center:0px;middle:0px;width:117%;height:117%;z-index:-200;").AppendTo(cardCurrent);
							cardSmokeParticles.renderQueue = 3005;
							
							cardSparksParticles = new CardSparksParticles();
							cardSparksParticles.Style("center:0px;middle:0px;width:117%;height:117%;z-index:10;").AppendTo(cardCurrent);
							cardSparksParticles.renderQueue = 3015;
							
							swooshPS.Stop();
							
							cardCurrent.PlayOpeningEffect();
                        });
                        
                        // Fires after 0.12 s and reads cardCurrent, which is assigned inside the
                        // deferred delegate above.
                        new LanteTra.Timer(0.12f, delegate { PlaceCard(cardCurrent.cardInfo); }, "ChestOpening.card_opening_phase_1");
                    }
                    else
                    {
                        Transform cardTransform = cardsTransform[currentCardID];
                        float cardRatio = LanteTra.Math.Interpolation.HermiteCubicSimple(0,1, m);
                        
                        cardTransform.localPosition = Vector3.Lerp(cardsPositionEnd[currentCardID], cardOpeningPosition, cardRatio);
                        cardTransform.localRotation = Quaternion.Slerp(cardsRotationEnd[currentCardID], cardOpeningRotation, cardRatio);
                        
                        // Keeps the swoosh emitter on a fixed point in the card's local space as
                        // the card moves and turns.
                        swooshTransform.localPosition = cardTransform.TransformPoint(new Vector3(-0.9f, 1.36f, 0f));
                        
                        swooshPS.emissionRate = swooshRatio.Evaluate(cardRatio);
                    }
                    break;
                    
                // Over 0.5 s the BigCard turns from -1.57 to 0 rotation, zooms from 1.29 to 1.17
                // and slides from centre to -0.45 screen heights. Those are the values for curve
                // values 0 and 1 respectively.
                case Routine.card_opening_phase_2:
                    routineProgress += Time.deltaTime;
                    float a2 = routineProgress / 0.5f;
                    if(a2 > 1)
                    {
                        routineProgress = 0;
                        routine = Routine.idle;
                        a2 = 1;
                        // The bonus is granted once per card at the end of the reveal, and the
                        // index advances so the next tap shows the following card.
                        currentCardID++;
                        cardCurrent.cardInfo.GetBonus(CardSource.chest);
                        // Leaves the routine idle for 0.2 s so a quick second tap does not skip
                        // the next card.
                        new LanteTra.Timer(0.2f, delegate { routine = Routine.card_readyToOpen; }, "ChestOpening.card_opening_phase_2");
                    }
                    
                    float cardCurveRatio = LanteTra.Math.Interpolation.HermiteCubicSimple(1,0, a2);
                    float cardZoomRatio = Mathf.Pow(cardCurveRatio, 1.5f);
                    
                    cardCurrent.SetCardRotation(-1.57f + Mathf.Pow(cardCurveRatio, 1.5f) * 1.57f).SetCardZoom(1.29f - 0.12f * cardZoomRatio)
                        .center = new Unit(cardCurveRatio * -0.45f, SUnit.screenHeight);
                    break;
		    }
		}
		
		void TapAction(Element sender, LanteTra.UI.Event evnt)
		{
		    GetNextCard();
		}
    }
    
    
    /// <summary>
    /// Smoke drawn behind the revealed BigCard. Its prefab is held in a static field shared by
    /// every instance and loaded once by PreloadPrefab.
    /// </summary>
    public class CardSmokeParticles : LanteTra.UI.Particles
    {
        static GameObject prefab;
        
        public CardSmokeParticles()
        {
            SetParticleSize(new LanteTra.UI.Unit(0.2f, LanteTra.UI.SUnit.screenHeight));
            SetParticleSpeed(new LanteTra.UI.Unit(0.06f, LanteTra.UI.SUnit.screenHeight));
        }
        
        /// <summary>
        /// Instantiates the static prefab, so PreloadPrefab must have run before the first instance
        /// is created.
        /// </summary>
        protected override LanteTra.UI.CashedObject InitGO()
        {
            GameObject go = UnityEngine.Object.Instantiate<GameObject>(prefab);
            LanteTra.UI.CashedObject cashedObject = new LanteTra.UI.CashedObject(go);
            return cashedObject;
        }
        
        public static void PreloadPrefab()
        {
            if(!prefab)
                prefab = Resources.Load("models/chest/card_smoke") as GameObject;
        }
        
        public static void ReleasePrefab()
        {
        }
    }
    
    /// <summary>
    /// Spark burst drawn in front of the revealed BigCard; it uses the same static-prefab pattern
    /// as CardSmokeParticles.
    /// </summary>
    public class CardSparksParticles : LanteTra.UI.Particles
    {
        static GameObject prefab;
        
        public CardSparksParticles()
        {
            SetParticleSize(new LanteTra.UI.Unit(0.025f, LanteTra.UI.SUnit.screenHeight));
            SetParticleSpeed(new LanteTra.UI.Unit(0.035f, LanteTra.UI.SUnit.screenHeight));
        }
        
        protected override LanteTra.UI.CashedObject InitGO()
        {
            GameObject go = UnityEngine.Object.Instantiate<GameObject>(prefab);
            LanteTra.UI.CashedObject cashedObject = new LanteTra.UI.CashedObject(go);
            return cashedObject;
        }
        
        public static void PreloadPrefab()
        {
            if(!prefab)
                prefab = Resources.Load("models/chest/card_sparks") as GameObject;
        }
        
        public static void ReleasePrefab()
        {
        }
    }
    
    /// <summary>
    /// Swoosh trail with a thin, tall emitter area. Unlike the other two classes, it reloads its
    /// prefab on every PreloadPrefab call and unloads it in ReleasePrefab.
    /// </summary>
    public class CardSwooshParticles : LanteTra.UI.Particles
    {
        static GameObject prefab;
        
        public CardSwooshParticles()
        {
            SetParticleSize(new Unit(0.25f, SUnit.screenHeight));
            SetParticleSpeed(new Unit(0.1f, SUnit.screenHeight));
            width = new Unit(0.01f, SUnit.screenHeight);
            height = new Unit(0.34f, SUnit.screenHeight);
        }
        
        protected override LanteTra.UI.CashedObject InitGO()
        {
            GameObject go = UnityEngine.Object.Instantiate<GameObject>(prefab);
            LanteTra.UI.CashedObject cashedObject = new LanteTra.UI.CashedObject(go);
            return cashedObject;
        }
        
        public static void PreloadPrefab()
        {
            prefab = Resources.Load("models/chest/card_swoosh") as GameObject;
        }
        
        public static void ReleasePrefab()
        {
            Resources.UnloadAsset(prefab);
        }
    }
}
