/*
 * Editable text field drawn by a Label with a thin blinking cursor rect; it keeps its own text in
 * resultText and a caret index in cursorPosition. Typed characters arrive through InsertString,
 * and arrow, Home, End and Delete keys are polled on each UpdateInput call. Both edit resultText,
 * move the caret, refresh the label and raise a change or enter event through Event.
 * UpdateCursorPos places the cursor from the label's per-character position map and shifts scrollX
 * so the caret stays within the width, and Update blinks the cursor while SetFocus has marked the
 * field focused. Input is ignored while enable is false.
 */
using System;
using LanteTra.Develop;
using UnityEngine;


namespace LanteTra.UI
{
		//TextBox with own size, clipped text and IFocus member
		public class TextArea : Rect, IFocusElement
		{
				public Label label;
				public TexturedRect cursorRect;
			
				/// <summary>
				/// Caret index from 0 to resultText.Length; it counts the characters before the
				/// caret.
				/// </summary>
				int cursorPosition = 0;
			
				string resultText = string.Empty;
			
				bool _multiline;
				int _maxLength;
				bool _enabled;
			
				public TextArea (Label label, int maxLength, Unit cursorHeight)
				{
						this.label = label;
						// The label fills the field, leaves events to the field and builds the
						// character position map that UpdateCursorPos reads; it starts
						// single-line.
						this.label.style = "width:100%;height:100%;left:0px;top:0px;";
						this.label.notGeneratingEvent = true;
						label.fontParams.generatePositionMap = true;
						label.fontParams.multyline = false;
						label.autoSize = false;
						label.autoSizeRevers = true;
						Append(label);
				
						_maxLength = maxLength;
				
						_enabled = true;
				
						cursorRect = new TexturedRect().Style( "width:2px;top:3px;color:#fff;z-index:3" ).SetName("textCursor").IgnoreEvents(true).SetName("pointer").AppendTo(this) as TexturedRect;
						cursorRect.height = cursorHeight;
						
						focused = false;
						
						cursor = CursorType.text;
				}
			
				/// <summary>
				/// These hide the base change and enter events, so handlers added here are called
				/// from this class's Event override.
				/// </summary>
				new event EventHandler onChange;
				new public Element OnChange(EventHandler handler) { onChange += handler; return this; }
				new public Element OnChange_Remove(EventHandler handler) { onChange -= handler; return this; }
				new public Element Change_Emul() { Event e = new Event();  e.eventType = EventType.change; Event(e); return this; }
		
				new event EventHandler onEnter;
				new public Element OnEnter(EventHandler handler) { onEnter += handler; return this; }
				new public Element OnEnter_Remove(EventHandler handler) { onEnter -= handler; return this; }
				new public Element Enter_Emul() { Event e = new Event();  e.eventType = EventType.enter; Event(e); return this; }
		
				public override void Event (Event evnt)
				{
						switch (evnt.eventType) 
						{
								case EventType.change: 
										if (onChange != null) onChange(this, evnt);
										break;
							
								case EventType.enter: 
										if (onEnter != null) onEnter(this, evnt);
										break;
							
								default: base.Event (evnt); break;
						}
				}

				public bool mulyline
				{
						get{return _multiline;}
							set{ label.fontParams.multyline = _multiline = value;   }
				}
		
				public int maxLength
				{
						get{return _maxLength;}
						set
						{
								_maxLength = value;
							
								// Lowering the limit truncates the stored text, e.g. "abcdef" with
								// a limit of 4 becomes "abcd".
								if ( resultText.Length > value )
								{
										resultText = resultText.Substring(0, value);
								}
						}
				}
		
				public bool enable
				{
						get{return _enabled;}
						set
						{
								_enabled = value;
								label.color = value ? UnityEngine.Color.white : UnityEngine.Color.gray;
						}
				}
		
				//text
				public string text {
						get { return resultText; }
						set { 
								resultText = value;
								label.text = resultText;
								// Assigning text puts the caret at the end and raises change; a
								// throwing handler is reported instead of propagating.
								cursorPosition = value.Length;
								UpdateCursorPos();
								
								try
								{
										Event e = new Event();
										e.eventType = EventType.change;
										Event(e);
								}
								catch (Exception e)
								{
										DevTools.Report( "TextArea nChange exception "+e.Message, "Stack:"+e.Message, ReportLevel.warning );
								}
						}
				}
				
				/// <summary>
				/// Unlike the text setter, clearing raises no change event.
				/// </summary>
				public void Clear()
				{
						resultText = string.Empty;
						cursorPosition = 0;
						label.text = resultText;
						UpdateCursorPos();
				}
			
				float lastCursorUpdate = 0f;
				//onUpdate
				public override void Update ()
				{
						base.Update ();
					
						if (focused)
						{
								// The cursor is visible for the first half second after the last
								// caret update, hidden for the next, and so on: 0.7 s elapsed
								// gives (int)1.4 = 1, which is odd, so it is hidden. Moving the
								// caret resets the timer, which keeps the cursor visible while
								// typing.
								if ( (int)((Time.realtimeSinceStartup - lastCursorUpdate) * 2) % 2 == 0 )
										cursorRect.Show();
								else
										cursorRect.Hide();
						}
						else
						{
								cursorRect.Hide();
						}
				}
				
				//onResize
				public override Element SetSize(Vector2 v2NS)
				{
						base.SetSize (v2NS);
						UpdateCursorPos();
						return this;
				}
			
				bool focused = false;
			
				//focus
				public void SetFocus( bool focus )
				{	
						focused = focus;
				}
			
				public Element Element()
				{
						return this;
				}
				float buttonDeley = 0;
		
				public void UpdateInput()
				{
						if ( !_enabled ) return;
						
						bool change = false;
					
						// Auto-repeat timing: buttonDeley grows by the frame time. A fresh key
						// press sets it to -0.3, so a held key starts repeating after 0.3 s, and
						// each repeat sets it to -0.03, giving about 0.03 s between steps. Both
						// arrows and Delete share this counter.
						float startDeley = -0.03f;
					
						buttonDeley += Time.deltaTime;
					
						if ( Input.GetKeyDown(KeyCode.LeftArrow) )
						{	buttonDeley = -0.3f;
								//cursor --
								if ( cursorPosition > 0 )
										cursorPosition--;
							
								change = true;
						}
						else if ( Input.GetKey(KeyCode.LeftArrow) && buttonDeley >= 0 )
						{	buttonDeley = startDeley;
								//cursor --
								if ( cursorPosition > 0 )
										cursorPosition--;
							
								change = true;
						}
				
						if ( Input.GetKeyDown(KeyCode.RightArrow) )
						{	buttonDeley = -0.3f;
								//cursor ++
								if ( cursorPosition < resultText.Length )
										cursorPosition++;
							
								change = true;
						}
						else if ( Input.GetKey(KeyCode.RightArrow) && buttonDeley >= 0 )
						{	buttonDeley = startDeley;
								//cursor ++
								if ( cursorPosition < resultText.Length )
										cursorPosition++;
							
								change = true;
						}
				
						if ( Input.GetKeyDown(KeyCode.Home) )
						{
								cursorPosition = 0;
								change = true;
						}
				
						if ( Input.GetKeyDown(KeyCode.End) )
						{
								cursorPosition = resultText.Length;
								change = true;
						}
				
						//del
						if ( Input.GetKeyDown(KeyCode.Delete) || Input.GetKey(KeyCode.Delete) && buttonDeley >= 0 )
						{	if ( Input.GetKeyDown(KeyCode.Delete) )
									buttonDeley = -0.3f;
								else
										buttonDeley = startDeley;
								// Delete removes the character after the caret and leaves the
								// caret in place; at the end of the text nothing is removed.
								if ( cursorPosition < resultText.Length )
								{
										if ( cursorPosition == 0 )
										{
												resultText = resultText.Substring(1);
										}
										else
								  			resultText = resultText.Substring(0, cursorPosition) + resultText.Substring(cursorPosition+1);
								}
								label.text = resultText;
								change = true;
						}
				
						if (change)
								UpdateCursorPos();
				
						if (change)
						try
						{
								Event e = new Event();
								e.eventType = EventType.change;
								Event(e);
						}
						catch (Exception e)
						{
								DevTools.Report( "TextArea nChange exception "+e.Message, "Stack:"+e.Message, ReportLevel.warning );
						}
				}
				
				void UpdateCursorPos()
				{
						// The caret sits just right of the character before it, so
						// charPosition[cursorPosition-1] is used. At index 0, or with no map, the
						// caret goes to x = 3.
						if ( cursorPosition > 0 && label.fontParams.charPosition != null )
						{
								cursorRect.left = new Unit( (int)(label.fontParams.charPosition[ cursorPosition-1 ].x) + 1 );
								cursorRect.top = new Unit( (int)(label.fontParams.charPosition[ cursorPosition-1 ].y) + 3 );
						}
						else
								cursorRect.left = new Unit( 3 );
					
						// Scrolling keeps the caret inside the width: with width 100, scrollX 0
						// and the caret at 130, delta is 130 and scrollX becomes 30. Scrolling
						// back to below 4 snaps to 0. This is skipped while the width is still 0.
						float delta = cursorRect.left.value - scrollX;
						if ( v2Size.x > 0 )
						{
								if ( delta > v2Size.x )
								{
										scrollX += delta - v2Size.x;
								}
								else if ( delta < 0 )
								{
										scrollX += delta;
										if ( scrollX < 4 ) scrollX = 0;
								}
						}
					
						lastCursorUpdate = Time.realtimeSinceStartup;     
				}
		
				public void InsertString(string insStr)
				{
						if ( !_enabled ) return;
						
						bool enter = false;
					
						char [] chars = insStr.ToCharArray();
					
						for ( int i = 0; i < chars.Length; i++ )
						{
								// Character 8 is backspace: it removes the character before the
								// caret, or nothing at index 0.
								if ( chars[i] == 8 )
								{	//backspace
										if ( resultText.Length == 0 ) continue; 
										if ( cursorPosition == resultText.Length )
										{
												resultText = resultText.Substring(0, resultText.Length-1);
										}
										else if ( cursorPosition != 0 )
										{
												resultText = resultText.Substring(0, cursorPosition-1) + resultText.Substring(cursorPosition);
										}
									
										if ( cursorPosition > 0 ) cursorPosition--;
										continue;
								}
						
								// Carriage return 13 is treated as a newline. In single-line mode
								// the newline is not inserted; instead it makes the call raise
								// enter.
								if ( chars[i] == 13 ) //new line
										chars[i] = '\n';
						
								//added to the cursor position in text field
								if ( !_multiline && chars[i] == '\n' )
										enter = true;
								else
								{
										// Characters past maxLength are dropped.
										if ( resultText.Length >= maxLength )
												continue;
							
										// A '*' or '/' typed right after '<' is stored as a space.
										if ( chars[i] == '*' && cursorPosition > 0 && resultText[cursorPosition-1] == '<' )
												chars[i] = ' ';
										if ( chars[i] == '/' && cursorPosition > 0 && resultText[cursorPosition-1] == '<' )
												chars[i] = ' ';


										if ( cursorPosition == resultText.Length )
												resultText += chars[i];
										else if ( cursorPosition == 0 )
												resultText = chars[i] + resultText;
										else
										{
												resultText = resultText.Substring(0, cursorPosition) + chars[i] + resultText.Substring(cursorPosition);
										}
								
										cursorPosition++;
								}
						}
				
						// One event is raised per call: enter if any newline was seen, otherwise
						// change. Handlers run before the label text and caret position are
						// refreshed below.
						if ( enter )
						{
							try
							{
									Event e = new Event();
									e.eventType = EventType.enter;
									Event(e);
							}
							catch (Exception e)
							{
									DevTools.Report( "TextArea onEnter exception "+e.Message, "Stack:"+e.Message, ReportLevel.warning );
							}
						}
						else
						{
							try
							{
									Event e = new Event();
									e.eventType = EventType.change;
									Event(e);
							}
							catch (Exception e)
							{
									DevTools.Report( "TextArea nChange exception "+e.Message, "Stack:"+e.Message, ReportLevel.warning );
							}
						}
						
						// label.SetText reads the text getter, so the setter's caret reset and
						// change event are not triggered here.
						label.SetText(text, true);
						UpdateCursorPos();
				}
		}
}
