/*
 * Runs a stack of garage toolkits (bottom bars and panels) with a top bar that switches between
 * burger and back-button modes. PushToolkit and PopToolkit swap toolkits through their
 * asynchronous Deactivation and Activation callbacks, and allowToolkitChange blocks further
 * changes until the incoming toolkit finishes activating. ToolkitActivation runs after every swap:
 * it freezes or resumes the 3D camera and raises the toolkit-changed event. The Escape handler
 * pops a toolkit, or opens the main menu when the stack is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using DB.GUI.MainMenu;
using DB.Events;

namespace DB.GUI.Controllers
{
    using TexturedRect = LanteTra.UI.TexturedRect;
	using Garage;
	using Unit = LanteTra.UI.Unit;

	public class OwnerGarage : LanteTra.UI.GUI
	{
		public TopBar topBar;
		/// <summary>
		/// The toolkit on screen. The stack holds only the toolkits beneath it, so an empty stack
		/// means the base toolkit is showing.
		/// </summary>
		Toolkit correntToolkit;
		Stack<Toolkit> toolkitStack;
		public static OwnerGarage current;
		public OwnerGarage( LanteTra.Environment environment ) : base( environment )
		{
			topBar = new TopBar( environment, false ); topBar.SwitchToBurger();
			current = this;
			correntToolkit = new BottomBar( this );
			toolkitStack = new Stack<Toolkit>( 10 );
			allowToolkitChange = true;
			// With toolkits stacked, Escape pops one. Otherwise it freezes the camera, pushes a
			// root and shows the main menu, whose close callback resumes rendering and pops that
			// root.
			environment.PushEscapeAction
			(
				delegate()
				{
					if( toolkitStack.Count != 0 )
					{
						Helpers.PlayClickSound( SoundActionID.escapeButton );
						PopToolkit();
					}
					else
					{
						var blurdScreen = camera3d.CaptureScreenAndStopRendering( 0 );
						PushRoot();
						DB.GUI.MainMenu.MainMenu.Show( delegate()
						{
							camera3d.ContinueRendering();
							PopRoot();
						});
					}
					return false;
				}
			);
			DB.Events.Manager.Garage_ToolkitChanged( correntToolkit );
		}

		/// <summary>
		/// False until the end of the current toolkit change.
		/// </summary>
		public bool allowToolkitChange { get; private set; }
		
		/// <summary>
		/// Start the process of change toolkit.
		/// </summary>
		public void PushToolkit( Toolkit toolkit )
		{
			// Calls made during a running transition are dropped, not queued.
			if( allowToolkitChange == false ) return;
			allowToolkitChange = false;
			// Leaving the base toolkit turns the burger into a back button. PopToolkit turns it
			// back when the stack empties again.
			if( toolkitStack.Count == 0 ) { topBar.SwitchToBackButton(); }
			// The outgoing toolkit is pushed before it deactivates, so a later pop can restore it.
			toolkitStack.Push( correntToolkit );
			correntToolkit.Deactivation(
				delegate()
				{
					toolkit.Activation( delegate() { allowToolkitChange = true; } );
					correntToolkit = toolkit;
					ToolkitActivation();
				}
			);
		}

		/// <summary>
		/// Start the process of change toolkit.
		/// </summary>
		public void PopToolkit()
		{
			if( toolkitStack.Count == 0 ) { throw new System.Exception("Toolkit stack empty"); }
			if( allowToolkitChange == false ) return;
			// The current toolkit may refuse to close. In that case nothing changes and the lock
			// stays open.
			if( correntToolkit.TryDeactivate() )
			{
				allowToolkitChange = false;
				correntToolkit.Deactivation(
					delegate()
					{
						correntToolkit.Remove();
						correntToolkit = toolkitStack.Pop();
						correntToolkit.Activation( delegate() { allowToolkitChange = true; } );
						ToolkitActivation();
						if( toolkitStack.Count == 0 ) { topBar.SwitchToBurger(); }
					}
				);
			}
		}

		/// <summary>
		/// Immediately remove all toolkit. Call onComplited callback after current toolkit activation.
		/// </summary>
		public void ClearToolkitStack( System.Action onComplited = null )
		{
			if( toolkitStack.Count == 0 ) { return; }
			if( correntToolkit.TryDeactivate() == false ) { throw new System.Exception("Clear toolkit stack exception. Deactivation fail " + correntToolkit.ToString()); }
			correntToolkit.Remove();
			// Example: stack [A, B] with C current. C is removed, B is popped and removed, A is
			// popped with the stack now empty and becomes current, without being removed.
			while( true )
			{
				var prologueToolkit = toolkitStack.Pop();
				if( toolkitStack.Count == 0 )
				{
					correntToolkit = prologueToolkit;
					break;
				}
				prologueToolkit.Remove();
			}

			// The lock stays on until A's activation callback runs, and onComplited is called only
			// after that.
			allowToolkitChange = false;
			ToolkitActivation();
			topBar.SwitchToBurger();
			Debug.Log("current toolkit " + correntToolkit);
			correntToolkit.Activation( delegate()
			{
				Debug.Log("Activated!");
				allowToolkitChange = true;
				if( onComplited != null ) { onComplited(); }
			});
		}

		Element cameraFreez;
		void ToolkitActivation()
		{
			if( correntToolkit.StopRendering() )
			{
				// The screen is captured only once, so consecutive toolkits that ask to stop
				// rendering share one frozen image.
				if( cameraFreez == null )
				{
					var rt = camera3d.CaptureScreenAndStopRendering( PointFilterMode.none );
					cameraFreez = new TexturedRect().SetTexture( rt )
						.Style("width:100%;height:100%;pixel-correction:1;")
						.Render_Correction(RMode_Correction.saturation).SetAlphaSmoothStep(-1f,-1f)
						.AppendToRoot();
				}
			}
			else
			{
				if( cameraFreez != null )
				{
					cameraFreez.Remove();
					cameraFreez = null;
					camera3d.ContinueRendering();
				}
			}

			DB.Events.Manager.Garage_ToolkitChanged( correntToolkit );
		}

		
		public override void Update()
		{
			base.Update();
			if( correntToolkit != null ) { correntToolkit.Update(); }
		}
	}
}
