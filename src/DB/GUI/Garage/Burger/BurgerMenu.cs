/*
 * A full-height side menu, opened and closed through the static Toggle, which tracks the instance
 * in current. Its content is a stack of ContentHolder panels. PushContent and PopContent only swap
 * the panels and start a routine; Update then slides both panels sideways over transitionTime
 * seconds. At the end it hides the panel that was pushed away, or removes the one that was popped.
 * A tap on the screen root closes the menu, while taps on the menu itself stop propagation.
 */
namespace DB.GUI.Garage.Burger
{
	using System.Collections.Generic;
	using LanteTra;
	using LanteTra.UI;
	using UnityEngine;

	public class BurgerMenu : TexturedRect
	{
		enum Routine
		{
			idle,
			pushing,
			poping
		}

		Routine currentRoutine;
		float routineProgress;
		static BurgerMenu current;
		ContentHolder currentHolder;
		ContentHolder addHolder;
		Stack<ContentHolder> contentStack;
		Element rootElement ;
		public BurgerMenu()
		{
			Style("width:0.4236sh;height:100%;z-index:200;color:#121417;").AppendToRoot();

			 var  darkLine = new TexturedRect().Style("width:3px;height:100%;right:0px;z-index:15;color:#283236;").AppendTo(this);

			contentStack = new Stack<ContentHolder>(5);

			currentRoutine = Routine.idle;
			routineProgress = 0;

			currentHolder = new MainContents(this);

			rootElement = root;

			// The root tap handler is attached only after the current update has finished.
			LanteTra.Application.ExecuteAfterUpdate(()=>
			{
				rootElement.onTap += RootTap;
			});

			OnTap((s,e)=>{e.StopPropagation();});


		}

		public static void Toggle()
		{
			if(current == null)
			{
				current = new BurgerMenu();
			}
			else
			{
				current.Remove();
			}
		}

		const float slideOffset = 0.4236f;
		public void PushContent(ContentHolder holder)
		{
			// addHolder keeps the outgoing panel for the slide, and the stack keeps it so
			// PopContent can bring it back.
			addHolder = currentHolder;
			currentHolder = holder;
			contentStack.Push(addHolder);
			currentRoutine = Routine.pushing;
			routineProgress = 0;
		}

		public void PopContent()
		{
			addHolder = currentHolder;
			// Stack.Pop throws on an empty stack, so each PopContent must match an earlier
			// PushContent.
			currentHolder = contentStack.Pop();
			currentHolder.Show();
			currentRoutine = Routine.poping;
			routineProgress = 0;
		}

		void RootTap(Element pSender, LanteTra.UI.Event pEvent)
		{
			Remove();
		}

		public override void Remove()
		{
			rootElement.onTap -= RootTap;

			base.Remove();

			// Clears the static slot only if it still points at this menu.
			if(current == this)
			{
				current = null;
			}

		}

		const float transitionTime = 0.33f;
		public override void Update()
		{
			base.Update();
			switch(currentRoutine)
			{
				case Routine.pushing:
				routineProgress += Time.deltaTime;
				// At 0.165 s, progress is 0.5: the old panel sits at -0.2118sh and the new one at
				// 0.2118sh, both moving left.
				float progress = routineProgress/transitionTime;
				if(progress > 1)
				{
					progress = 1;
					currentRoutine = Routine.idle;
					addHolder.Hide();
					// Snaps to the exact resting position once the transition time has passed.
					currentHolder.left = new Unit(0);
				}
				else
				{
					addHolder.left = new Unit( slideOffset * -progress,SUnit.screenHeight);
					currentHolder.left = new Unit( slideOffset * (1 - progress) ,SUnit.screenHeight);
				}

				break;
				case Routine.poping:
				routineProgress += Time.deltaTime;
				// The reverse slide: the outgoing panel moves right from 0 to slideOffset, while
				// the restored panel comes in from -slideOffset to 0.
				float progress2 = routineProgress/transitionTime;
				if(progress2 > 1)
				{
					progress2 = 1;
					currentRoutine = Routine.idle;
					addHolder.Remove();
					currentHolder.left = new Unit(0);
				}
				else
				{
					addHolder.left = new Unit( slideOffset * progress2,SUnit.screenHeight);
					currentHolder.left = new Unit( slideOffset * (progress2-1) ,SUnit.screenHeight);
				}

				break;

			}
		}
	}
}
