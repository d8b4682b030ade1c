using System;
using System.Collections.Generic;
using LanteTra;
using LanteTra.Common;
using LanteTra.DataProcess;
using Xunit;

namespace Game.Tests
{
	public class CoreTests
	{
		// shaped like GameProgress's save: sections, nested arrays, escapes, every kind of number
		const string save = "{\"ver\":1015,\"player\":{\"name\":\"Rex \\\"Nitro\\\"\\\\ \\u0416\\n\\t/\",\"silver\":-250,"
			+ "\"fuelRestore\":1765400000,\"skill\":0.75,\"exp\":1.5e3},\"cars\":[{\"id\":3,\"styling\":[18446744073709551615,1,[2,[]]]},{}],"
			+ "\"flags\":[true,false,null],\"regions\":{\"boss\":{\"progress\":2}},\"empty\":\"\"}";

		[Fact]
		public void JsonRoundTripKeepsASaveDocument()
		{
			var root = Json.Parse(save) as Dictionary<string, object>;
			foreach (var text in new[] { Json.Encode(root, false), Json.Encode(root, true) })
			{
				var again = Json.Parse(text) as Dictionary<string, object>;
				Assert.Equal(Json.Encode(root, false), Json.Encode(again, false));
			}

			var player = root.GetJSON("player");
			Assert.Equal("Rex \"Nitro\"\\ Ж\n\t/", player.GetString("name"));
			Assert.Equal(-250L, player["silver"]);
			Assert.Equal(1765400000, player.GetInt("fuelRestore"));
			Assert.Equal(0.75f, player.GetFloat("skill"));
			Assert.Equal(1500.0, player["exp"]);
			var styling = root.GetArray("cars").GetJSON(0).GetArray("styling");
			Assert.Equal(18446744073709551615UL, styling.GetUlong(0, 1ul));
			Assert.Empty((styling[2] as List<object>)[1] as List<object>);
			Assert.Null(root.GetArray("flags")[2]);
			Assert.Equal(string.Empty, root.GetString("empty", "?"));

			// what is missing gives the caller's default
			Assert.Equal(2, root.GetJSON("regions").GetJSON("boss", -1).GetInt("progress"));
			Assert.Null(root.GetJSON("quest", -1));
			Assert.Empty(root.GetArray("chests", 10));
			Assert.Equal("always", root.GetJSON("condition", "{\"type\":\"always\"}").GetString("type"));
			Assert.Equal(7, root.GetArray("cars").GetJSON(1).GetInt("id", 7));
			Assert.Equal(5ul, root.GetArray("cars").GetJSON(0).GetArray("styling").GetUlong(9, 5ul));

			Assert.Throws<FormatException>(() => Json.Parse("{\"silver\":12,}"));
			Assert.Throws<FormatException>(() => Json.Parse("[1,2"));
		}

		class Probe : IUpdatableObject
		{
			public List<string> log;
			public void BeforeUpdate(float deltaTime) { log.Add("before object " + deltaTime); }
			public void AfterUpdate(float deltaTime) { log.Add("after object " + deltaTime); }
		}

		[Fact]
		public void UpdateCycleRunsQueuesAndObjectsInOrder()
		{
			var log = new List<string>();
			var probe = new Probe { log = log };
			Application.RegisterUpdatableObject(probe);
			Application.ExecuteAfterUpdate(() =>
			{
				log.Add("after queue");
				Application.ExecuteBeforeUpdate(() => log.Add("next frame"));
			});
			Application.ExecuteBeforeUpdate(() => log.Add("before queue"));
			float progress = 0;
			int calls = 0;
			new ProgressRoutine(p => { progress = p; calls++; }, 0.5f).Start();

			Application.UpdateCycle(0.25f);
			Assert.Equal(new[] { "before queue", "before object 0.25", "after object 0.25", "after queue" }, log);
			Assert.Equal(0.5f, progress);

			log.Clear();
			Application.RemoveUpdatableObject(probe);
			Application.UpdateCycle(0.25f);
			Assert.Equal(new[] { "next frame" }, log);
			Assert.Equal(1f, progress);

			// the routine took itself out when complete
			Application.UpdateCycle(0.25f);
			Assert.Equal(2, calls);
		}
	}
}
