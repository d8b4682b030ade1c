/*
 * A square shortcut for one visible quest, made of several layers. The background sprite shows
 * whether the quest is completed. The quest icon comes from the garage atlas, falling back to the
 * character icon with a warning and a metric if it is missing. A ready badge appears on
 * completion, and a ring-shaped progress mesh is drawn with the DB/UI/radial_Progress shader. The
 * constructor builds the ring once. After that, the quest's progress and state events only update
 * the shader's _progress value and the background. Tapping pushes a quest toolkit onto the garage
 * GUI when it allows a change, and Remove unsubscribes from both quest events.
 */
namespace DB.GUI.Garage.Quests
{
	using DB.Environments;
	using DB.PremiumShop;
	using DB.PremiumShop.Actions;
	using DB.Progress.Quests;
	using LanteTra;
	using LanteTra.UI;
	using UnityEngine;

	public class QuestShortcut : TexturedRect
	{
		readonly public VisibleQuest quest;
		enum ActionState
		{
			none,
			waitTimer,
			ready,
		}
		TexturedRect icon;
		TexturedRect complitedIcon;
		Atlas garageAtlas;
		Material inticatorMaterial;
		public QuestShortcut(VisibleQuest quest)
		{
			Style("height:0.1710sh;width:0.1710sh;");


			garageAtlas = Atlas.Get("garage");
			this.quest = quest;
			AtlasSprite iconSprite;
			string iconAtlasSpriteName = "quest.icon."+quest.iconName;
			if(garageAtlas.ContainsSprite(iconAtlasSpriteName))
			{
				iconSprite = garageAtlas[iconAtlasSpriteName];
			}
			else
			{
				Metrics.LogEvent("issue",new MetricEventParam("quest",new MetricEventParam("iconNotFound",this.quest.id.ToString())));
				LanteTra.Develop.DevTools.Report("Quest icon not found "+iconAtlasSpriteName+" Quest: "+this.quest.id.ToString(),string.Empty,LanteTra.Develop.ReportLevel.warning);
				// The fallback sprite used when the quest's own icon is absent from the atlas.
				iconSprite = garageAtlas["quest.icon.character"];
			}

			icon = new TexturedRect().SetSprite(iconSprite).Style("center:0px;middle:0px;z-index:10;").AppendTo(this) as TexturedRect;

			complitedIcon =  new TexturedRect().SetSprite(garageAtlas["quest.icon.ready"]).Style("left:0.11sh;top:0.02sh;z-index:15;").AppendTo(this) as TexturedRect;


			#region makeProgressMesh
			// Holds the GUI screen height; both ring radii are fractions of it.
			float screenW =LanteTra.UI.GUI.active.screenHeight;
			Mesh indicatiorMesh = new Mesh();
			//индикетор прогресса
			var prin = new MeshElement(indicatiorMesh).Style("middle:0.0px;center:0px;").AppendTo(this) as MeshElement;

		
			 // The ring uses segments+1 vertex pairs, each an outer then an inner vertex, with two
			 // triangles per segment. So 125 segments give 252 vertices and 750 triangle indices.
			 int segments = 125;//Количество сегментов которые рисует окружность (головой)
			 Vector3[] vertices = new Vector3[(segments+1)*2];
			 int[] trisAngles = new int[segments*6];
			 Vector2[] uses = new Vector2[vertices.Length];
			 Color[] colors = new Color[vertices.Length];


				// Ring thickness is 0.014 screen heights. On a 1000 px tall screen the outer
				// radius is 78 and the inner radius 64.
				float rout = screenW*0.078f;
				float rint = rout - 0.014f*screenW;


			AtlasSprite img = garageAtlas["quest.progress.empty"];
			AtlasSprite img2 = garageAtlas["quest.progress.full"];

			// uv and uv2 are opposite corners of the empty sprite. u runs across its width along
			// the ring, and v picks the outer or the inner edge.
			Vector2 uv =  new Vector2(img.uv.left,img.uv.top);
			Vector2 uv2 = new Vector2(img.uv.right,img.uv.bottom);
			inticatorMaterial = prin.GetCurrentMaterial();
			inticatorMaterial.SetTexture("_MainTex",img.texture);
			inticatorMaterial.shader = Shader.Find("DB/UI/radial_Progress");
			inticatorMaterial.SetFloat("_progress",quest.progress);
			// The atlas offset from the empty sprite to the full sprite, passed to the shader as
			// _DB_offset.
			float diferenceX = img2.uv.left - img.uv.left;
			float diffrenceY = img2.uv.top - img.uv.top;
			inticatorMaterial.SetVector("_DB_offset",new Vector4(diferenceX,diffrenceY));

			for (int i = 0;i<=segments;i++)
			{
				float x = (float)i/(float)segments;

				// 6.2831 and 1.5707 approximate 2π and π/2, so the angle starts at -π/2 and makes
				// one full turn as x goes from 0 to 1.
				float angle = 6.2831f*x-1.5707f;


				int vi = i*2;//Индекст вершины
				vertices[vi] = new Vector3(Mathf.Cos(angle)*rout,Mathf.Sin(angle)*rout,0);
				vertices[vi+1] = new Vector3(Mathf.Cos(angle)*rint,Mathf.Sin(angle)*rint,0);

				float u =Mathf.Lerp(uv.x,uv2.x,x);
				uses[vi] = new Vector2(u,uv.y);
				uses[vi+1] = new Vector2(u,uv2.y);


				// The red channel stores x, the fraction of the way around the ring. The first and
				// last pairs sit at the same angle but carry 0 and 1.
				colors[vi] = new Color(x,0,0);
				colors[vi+1] = new Color(x,0,0);
				// The first pair has no earlier pair to join, so it adds no triangles.
				if (i == 0)
				{
					continue;
				}
				// For i = 1, vi = 2, giving triangles (1,0,2) and (1,2,3), which join pair 0-1 to
				// pair 2-3.
				int ti = (i-1)*6;
				trisAngles[ti] =	vi-1;
				trisAngles[ti+1] =	vi-2;
				trisAngles[ti+2] =	vi;
				trisAngles[ti+3] =	vi-1;
				trisAngles[ti+4] =	vi;
				trisAngles[ti+5] =	vi+1;
			}


		 

			indicatiorMesh.vertices = vertices;
			indicatiorMesh.triangles = trisAngles;
			indicatiorMesh.uv = uses;
			indicatiorMesh.colors = colors;


			indicatiorMesh.RecalculateBounds();
			#endregion

			onTap += TapOnIcon;

			ApplayCompliteState(quest.state == QuestState.complited);

			quest.onProgressChanged += Quest_onProgressChanged;
			quest.onStateChanged += Quest_onStateChanged;
		}

		void Quest_onStateChanged(Quest quest)
		{
			 ApplayCompliteState(quest.state == QuestState.complited);
		}

		void Quest_onProgressChanged(Quest quest)
		{
			var val = quest.progress;
			// Only the shader value changes; the mesh is never rebuilt.
			inticatorMaterial.SetFloat("_progress",val);		
		}

		void ApplayCompliteState(bool complited)
		{
			if(complited)
			{
				SetSprite(garageAtlas["quest.back.complited"],SpriteSetMode.textureOnly);
				complitedIcon.Show();
			}
			else
			{
				SetSprite(garageAtlas["quest.back.progress"],SpriteSetMode.textureOnly);
				complitedIcon.Hide();
			}
		}

		void TapOnIcon(Element pSender, LanteTra.UI.Event pEvent)
		{
			Debug.Log("Icon tap!");
			OwnerGarage currentGarage = OwnerGarage.current;
			// Nothing is pushed while the garage GUI disallows a toolkit change.
			if(currentGarage.garageGUI.allowToolkitChange)
			{
				currentGarage.garageGUI.PushToolkit(new QuestTB(currentGarage,quest,true));
			}
		}

        public override void Remove()
        {
            base.Remove();

			quest.onProgressChanged -= Quest_onProgressChanged;
			quest.onStateChanged -= Quest_onStateChanged;
        }
    }
}
