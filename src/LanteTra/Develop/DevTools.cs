/*
 * Keeps the 11 latest reports and shows them either as a full-screen console list or, while the
 * console is closed, as a short-lived banner for non-log reports. Init must run before any Report
 * call, because it allocates the report and line arrays. Report feeds AddReport, which shifts the
 * arrays so that index 0 is newest. ShowConsole builds one LogLine per slot, and later reports
 * recycle those line objects. Update, called with the frame delta, removes the banner when its
 * time runs out and reads touches to open or close the console by swipe.
 */
using System;
using System.Collections.Generic;
using LanteTra.UI;
using UnityEngine;
using GUI = LanteTra.UI.GUI;

namespace LanteTra.Develop
{
	public static class DevTools
	{
		#region Reports
		/// <summary>
		/// Newest report sits at index 0; once all 11 slots are filled, each new report drops the
		/// one at index 10.
		/// </summary>
		private static Report[] reports;
		private static LogLine[] logLines;
		private const int reportBufferLength = 11;

		public static void Init()
		{
			reports = new Report[reportBufferLength];
			logLines = new LogLine[reportBufferLength];
		}

		private static void AddReport(Report report)
		{
			// The line object in the last slot is moved to slot 0 instead of building a new one,
			// so only that row's label has to change for each report.
			LogLine logLine = logLines[10];
			for (int i = 10; i > 0; i--)
			{
				reports[i] = reports[i - 1];
				logLines[i] = logLines[i - 1];
			}
			reports[0] = report;
			logLines[0] = logLine;

			// With the console open, the moved line shows the new report and every line is shifted
			// to the height of its new index.
			if (consoleWindow != null)
			{
				logLine.SetReport(report);
				RepositionLogStrings();
			}
			else
			{
				// With the console closed, log-level reports are only stored. Higher levels
				// replace any current banner, restart the 5-second fade and are sent to
				// Metrics.LogError.
				if (report.level != ReportLevel.log)
				{
					fadeTimeout = 5.0f;
					if (fastLogContainer != null && !fastLogContainer.removed)
						fastLogContainer.Remove();

					fastLogContainer = new TexturedRect().Style("width:100%;height:0.081sh;z-index:550;color:#000e;").AppendToRoot() as TexturedRect;

					Element elem = new Label(
						new Unit(0.045f, SUnit.screenHeight),
						TextAlign.left,
						TextVAlign.top)
						.SetText(report.header)
						.SDF_SetThreshold(0.1f, 0.5f)
						.Style("width:100%;height:100%;pixel-correction:0,0.03,0,0.03#sh;color:#444;")
						.AppendTo(fastLogContainer);

					// Warning turns the banner text orange, error and critical turn it red, and
					// other levels keep the style's gray.
					switch (report.level)
					{
						case ReportLevel.warning:
							elem.color = new Color(0.9f, 0.6f, 0.0f);
							break;

						case ReportLevel.error:
						case ReportLevel.critical:
							elem.color = new Color(0.9f, 0.0f, 0.0f);
							break;
					}

					Metrics.LogError(report.header, report.content);
				}
			}
		}

		/// <summary>
		/// Builds a dimming overlay inside the console with the report's header and content,
		/// replacing any overlay already open; its red close button calls HideFollReport.
		/// </summary>
		private static void ShowFullReport(Report report)
		{
			if (fullDescription != null && !fullDescription.removed)
				fullDescription.Remove();

			fullDescription = new TexturedRect().Style("width:100%;height:100%;color:#0007;z-index:50;").AppendTo(consoleWindow);

			Element body = new TexturedRect().Style("width:100%;height:0.6sh;pixel-correction:0,0.1,0,0.1#sh;z-index:50;color:#888;middle:0px;").AppendTo(fullDescription);
			Element backgoround = new TexturedRect().Style("width:100%;height:100%;pixel-correction:3;color:#444;").AppendTo(body);
			Element header = new TexturedRect().Style("width:100%;height:0.065sh;color:#fff2;").AppendTo(backgoround);
			new Label(
				new Unit(0.045f, SUnit.screenHeight),
				TextAlign.left,
				TextVAlign.top)
				.SDF_SetThreshold(0.1f, 0.5f)
				.SetText(report.header)
				.Style("width:100%;height:100%;pixel-correction:0,0.07,0,0.07#sh;")
				.AppendTo(header);

			new Label(
				new Unit(0.037f, SUnit.screenHeight),
				TextAlign.left,
				TextVAlign.top)
				.SDF_SetThreshold(0.1f, 0.5f)
				.SetText(report.content)
				.SetLineHeight(1.1f)
				.Style("width:100%;height:100%;pixel-correction:0.08,0.03,0,0.03#sh;color:#aaa;")
				.AppendTo(backgoround);

			Element clsBn = new TexturedRect().Style("width:0.065sh;height:0.065sh;color:#c00;middle:0px;right:0px;").AppendTo(header);
			new Label(
				new Unit(0.045f, SUnit.screenHeight),
				TextAlign.center,
				TextVAlign.top)
				.SDF_SetThreshold(0.1f, 0.5f)
				.SetText("[X]")
				.AppendTo(clsBn)
				.Style("width:100%;height:100%;top:0.001sh;");

			clsBn.OnTap((s, e) =>
			{
				HideFollReport();
			});
		}

		private static void HideFollReport()
		{
			if (fullDescription != null)
			{
				fullDescription.Remove();
				fullDescription = null;
			}
		}

		/// <summary>
		/// One tappable row of the console list. It keeps its Report so a tap can open the full
		/// text, and a tap does nothing while the slot is empty.
		/// </summary>
		private class LogLine : TexturedRect
		{
			private Label headerLabel;

			private Report report;

			public LogLine()
			{
				this.Style("width:100%;height:0.08sh;color:#fff0;");
				this.headerLabel = new Label(
					new Unit(0.045f, SUnit.screenHeight),
					TextAlign.left,
					TextVAlign.top)
				   .SDF_SetThreshold(0.1f, 0.5f)
				   .Style("width:100%;height:100%;pixel-correction:0,0.03,0,0.03#sh;")
				   .AppendTo(this)
					as Label;
				OnTap((s, e) =>
				{
					ShowReport();
				});
			}

			/// <summary>
			/// Gives the row a faint white background; BildLogStrings calls it for odd indices to
			/// stripe the list.
			/// </summary>
			public void SetOdd()
			{
				color = new Color(1, 1, 1, 0.1f);
			}

			public void SetReport(Report report)
			{
				this.report = report;

				if (report == null)
				{
					headerLabel.SetText(string.Empty);
				}
				else
				{
					headerLabel.SetText(report.header);
					switch (report.level)
					{
						case ReportLevel.log:
							headerLabel.color = new Color(0.8f, 0.8f, 0.8f);
							break;
						case ReportLevel.warning:
							headerLabel.color = new Color(0.9f, 0.6f, 0.0f);
							break;
						case ReportLevel.error:
						case ReportLevel.critical:
							headerLabel.color = new Color(0.9f, 0.0f, 0.0f);
							break;
					}
				}
			}

			public void ShowReport()
			{
				if (report == null)
					return;

				DevTools.ShowFullReport(report);
			}
		}
		#endregion

		#region Console UI
		private static TexturedRect fastLogContainer;
		private static Element fullDescription;
		/// <summary>
		/// Seconds left before the banner is removed; AddReport sets it to 5.
		/// </summary>
		private static float fadeTimeout;
		private static TexturedRect consoleWindow;


		internal static void Update(float dT)
		{
			// Every call subtracts dT, and once the value drops below zero the banner, if still
			// present, is removed.
			fadeTimeout -= dT;
			if (fastLogContainer != null && !fastLogContainer.removed && (fadeTimeout) < 0.0f)
			{
				fastLogContainer.Remove();
				fastLogContainer = null;
			}

			if (GUI.active != null)
			{
				var touches = GUI.active.GetTouhes();

				//with 3 fingers swape show or hide dev console
				if (consoleWindow == null && touches.Count==3)
				{
					// Opening needs exactly three touches, each starting with y below 30% of
					// screen height and now above 70%. With height 1000, a finger that started at
					// y 200 and is now at y 800 qualifies.
					float height = GUI.active.screenHeight;
					var finger = touches[0];
					//top to down
					if (finger.startPosition.y < height * 0.3f && finger.position.y > height * 0.7f)
					{
						var finger2 = touches[1];
						if (finger2.startPosition.y < height * 0.3f && finger2.position.y > height * 0.7f)
						{
							var finger3 = touches[2];
							if (finger3.startPosition.y < height * 0.3f && finger3.position.y > height * 0.7f)
							{
								ShowConsole();
							}
						}
					}
					//down to top
					else if (finger.position.y < height * 0.3f && finger.startPosition.y > height * 0.7f)
					{
						var finger2 = touches[1];
						if (finger2.position.y < height * 0.3f && finger2.startPosition.y > height * 0.7f)
						{
							var finger3 = touches[2];
							if (finger3.position.y < height * 0.3f && finger3.startPosition.y > height * 0.7f)
							{
								HideConsole();
							}
						}
					}
				}
				//by one finger swape from down to up hide dev console
				else if (consoleWindow != null && touches.Count == 1)
				{
					// While the console is open, a single touch that started above 70% of screen
					// height and is now below 30% closes it.
					float height = GUI.active.screenHeight;
					var finger = touches[0];
					//down to top
					if (finger.position.y < height * 0.3f && finger.startPosition.y > height * 0.7f)
					{
						HideConsole();
					}
				}
			}
		}

		public static void Report(string reportHeader, string reportContent, ReportLevel level)
		{
			Report report = new Report(reportHeader, reportContent, level);

			AddReport(report);
		}

		/// <summary>
		/// Returns at once if the console is already open; otherwise it creates the window, removes
		/// any banner and builds the rows.
		/// </summary>
		public static void ShowConsole()
		{
			if (consoleWindow != null)
				return;

			consoleWindow = new TexturedRect().Style("width:100%;height:100%;color:#444;z-index:500;").AppendToRoot() as TexturedRect;

			if (fastLogContainer != null && !fastLogContainer.removed)
			{
				fastLogContainer.Remove();
				fastLogContainer = null;
			}

			BildLogStrings();
		}

		/// <summary>
		/// Each row's bottom is offsetY plus its index times a row height truncated to whole units.
		/// With screen height 1000, the row height is 81 and offsetY is 120, so row 3 sits at 363
		/// and row 0, the newest report, is lowest.
		/// </summary>
		private static void BildLogStrings()
		{
			float lineHeidth = (int)(GUI.active.screenHeight * 0.081f);
			float offsetY = GUI.active.screenHeight * 0.12f;
			for (int i = 0; i < reportBufferLength; i++)
			{
				var logLine = new LogLine();
				logLines[i] = logLine;
				logLine.bottom = new Unit(offsetY+ i * lineHeidth);
				logLine.AppendTo(consoleWindow);
				logLine.SetReport(reports[i]);
				if (i % 2 != 0)
					logLine.SetOdd();
			}
		}

		/// <summary>
		/// Uses the same layout as BildLogStrings after AddReport moves the line objects. All 11
		/// slots must already hold lines.
		/// </summary>
		private static void RepositionLogStrings()
		{
			float lineHeidth = (int)(GUI.active.screenHeight * 0.081f);
			float offsetY = GUI.active.screenHeight * 0.12f;
			for (int i = 0; i < reportBufferLength; i++)
			{
				logLines[i].bottom = new Unit(offsetY + i * lineHeidth);
			}
		}

		/// <summary>
		/// Clearing the field makes AddReport fall back to banners and lets Update accept the open
		/// gesture again.
		/// </summary>
		public static void HideConsole()
		{
			if (consoleWindow == null)
				return;
			
			consoleWindow.Remove();
			consoleWindow = null;
		}


		#endregion


	}
}
