/*
 * Builds a full-screen main menu that shows one page at a time and keeps the earlier pages on a
 * stack. Construction locks the "mainMenu" atlas, sets the background, registers an escape handler
 * and pushes the main page. Escape pops back through the stack, and with an empty stack it saves
 * progress and closes the application. Remove releases the atlas, the texture and the escape
 * handler, then invokes the onClosed callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using LanteTra.UI;

using DB.Progress;
using DB.GUI.MainMenu.Pages;

using DB.GUI.MainMenu.Tiles;
using DB.GUI.MainMenu.Tiles.Settinings;

namespace DB.GUI.MainMenu{
public class MainMenu:TexturedRect{
	#region Variables
	private Texture backgroundTexture;
	private Atlas atlas;
	private Stack<Page> pages;
	private Page currentPage;
	#endregion

	private Action onClosed;
	private MainMenu(Action onClosed):base(){
		this.onClosed = onClosed;
		// The atlas must be locked before PushPage, because every Tile constructor fetches it
		// through Atlas.Get("mainMenu").
		atlas = Atlas.LockTemporary( "texture/gui/atlas/mainMenu/", "mainMenu");
		Style("z-index:10;width:100%;height:100%;").AppendToRoot();

		backgroundTexture = Resources.Load<Texture2D>("texture/languageBack");
		SetTexture( backgroundTexture );

		LanteTra.Environment.current.PushEscapeAction(EscapeButtonHandle);

		pages = new Stack<Page>();
		PushPage( new MainPage() );
	}
	/// <summary>
	/// The instance is not returned; it stays alive as a child of the UI root until something calls
	/// Remove on it.
	/// </summary>
	public static void Show(Action onClosed){ new MainMenu( onClosed ); }
	#region pageManager
	/// <summary>
	/// The previous page is hidden rather than removed, so PopPage can show it again with its state
	/// intact.
	/// </summary>
	public void PushPage(Page page){
		if(currentPage != null){
			currentPage.Hide();
			pages.Push( currentPage );
		}
		currentPage = page;
		currentPage.SetMenu( this );
		currentPage.AppendTo( this );
	}
	public void PopPage(){
		if( currentPage != null ) currentPage.Remove();
		if(pages.Count > 0){
			currentPage = pages.Pop();
			currentPage.Show();
		}
	}
	#endregion

	private bool EscapeButtonHandle(){
		// An empty stack means the current page is the root page.
		if( pages.Count == 0 ){
			GameProgress.ImmediatelySave();
			LanteTra.Application.Close();
		}else PopPage();
		return false;
	}

	#region Soft Destructor functions
	/// <summary>
	/// Cleanup runs after the element is removed, and onClosed runs last so the caller sees a fully
	/// released menu.
	/// </summary>
	public override void Remove (){
		base.Remove ();
		Atlas.UnlockTemporary( "mainMenu" );
		Resources.UnloadAsset( backgroundTexture );
		LanteTra.Environment.current.PopEscapeAction();
		if( onClosed != null )onClosed();
	}
	#endregion
}}
