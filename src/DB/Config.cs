/*
 * Holds player settings in two static structs and converts them to and from JSON. Load reads the
 * "gp" and "audio" objects, and Save writes the same keys back, so the two must keep matching key
 * names. Because gameplay and audio are static fields, calling Load on them changes the stored
 * values in place.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using LanteTra.Common;

namespace DB
{
	public static class Config
	{
		public static Gameplay gameplay;
		public static Audio audio;

		public static void Load( Dictionary<string, object> json )
		{
			gameplay.Load( json.GetJSON( "gp" ) );
			audio.Load( json.GetJSON( "audio" ) );
		}

		public static void Save( StringBuilder stream )
		{
			stream.Append( '{' );
			stream.Append( "\"gp\":" );
			gameplay.Save( stream );
			stream.Append( ",\"audio\":" );
			audio.Save( stream );
			stream.Append( '}' );
		}

		public struct Gameplay
		{
			public bool useFirstPirson;
			public bool showViewSwitch;

			public void Load( Dictionary<string, object> json )
			{
				// Booleans are stored as 0 or 1, and any nonzero number reads as true. A missing
				// "1prs" gives false; a missing "camsw" gives true.
				useFirstPirson = json.GetInt( "1prs", 0 ) != 0;
				showViewSwitch = json.GetInt( "camsw", 1 ) != 0;
			}

			public void Save( StringBuilder stream )
			{
				stream.Append( '{' );
				stream.Append( "\"1prs\":" ).Append( useFirstPirson ? 1 : 0 );
				stream.Append( ",\"camsw\":" ).Append( showViewSwitch ? 1 : 0 );
				stream.Append( '}' );
			}
		}

		public struct Audio
		{
			public float music;
			public float cars;
			public float environment;

			public void Load( Dictionary<string, object> json )
			{
				music = json.GetFloat( "music", 1 );
				cars = json.GetFloat( "cars", 1 );
				environment = json.GetFloat( "env", 1 );

				// Music volume takes effect as soon as settings are loaded.
				LanteTra.UI.MusicManager.globalVolume = music;
			}

			public void Save( StringBuilder stream )
			{
				stream.Append( '{' );
				// Invariant culture keeps the decimal point a dot, so 0.5 is written as 0.5 and
				// never as 0,5, which would not be valid JSON.
				stream.Append( "\"music\":" ).Append( music.ToString( CultureInfo.InvariantCulture ) );
				stream.Append( ",\"cars\":" ).Append( cars.ToString( CultureInfo.InvariantCulture ) );
				stream.Append( ",\"env\":" ).Append( environment.ToString( CultureInfo.InvariantCulture ) );
				stream.Append( '}' );
			}
		}
	}
}
