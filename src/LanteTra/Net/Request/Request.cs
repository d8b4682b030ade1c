/*
 * Base for WWW-backed requests: the constructor registers each request with RequestManager,
 * subclasses poll their WWW in Update, and Close marks the request closed, disposes the WWW and
 * deregisters it.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using LanteTra.Develop;

namespace LanteTra.Net.Request
{
	public struct QueryParam
	{
		public string name;
		public string val;

		public QueryParam (string name, object val)
		{
			this.name = name;
			// val is stored as its ToString() text, so a null val throws here.
			this.val = val.ToString ();
		}
	}

	public abstract class Request
	{
		protected static StringBuilder urlBuilder;
		/// <summary>
		/// The www.
		/// </summary>
		protected WWW www;
		public string path;
		public string url;
		protected bool closed;

		static Request ()
		{
			urlBuilder = new StringBuilder (1000);
		}

		protected Request ()
		{
			RequestManager.RegisterRequest (this);
		}

		public virtual void Update ()
		{

		}

		public virtual void Cansel ()
		{


		}

		public string GetError ()
		{
			// Reads www, so it works only before Close sets it to null.
			if (www.isDone) {
				return www.error;
			}
			return "not Done";
		}

		public string GetUrl ()
		{
			return www.url;
		}

		public int GetRespoceCode ()
		{
			Dictionary<string,string> readers = www.responseHeaders;
			DevTools.Report ("Reders is not null " + (readers != null), string.Empty, ReportLevel.warning);
			if (readers == null)
				return -1;
			DevTools.Report ("   --  Contain " + readers.ContainsKey ("STATUS") + " " + readers.Count, string.Empty, ReportLevel.warning);
			if (!readers.ContainsKey ("STATUS")) {
				return -1;
			}
			DevTools.Report ("   --  Statue " + readers ["STATUS"], string.Empty, ReportLevel.warning);
			// Example: a STATUS of "HTTP/1.1 200 OK" splits into three parts and yields 200. Fewer
			// than three parts, or a second part that is not a number, gives -1.
			string []codes = readers ["STATUS"].Split (new char[]{' '});
			if (codes.Length < 3) {
				return -1;
			}

			int code = 1;
			if (!int.TryParse (codes [1], out code)) {
				return -1;
			}
			return code;
		}

		internal virtual void Close ()
		{
			closed = true;
			www.Dispose ();
			www = null;
			RequestManager.CloseRequest (this);
	
		}
	}

}
