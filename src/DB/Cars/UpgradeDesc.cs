/*
 * Describes one upgrade: ID, price, icon, name, grid position, linked upgrade IDs, a mask of
 * affected parameters and four resource needs, all read from JSON by ParseJSON. CheckReady passes
 * all four needs to Resource.CheckResourcesWithCraft and returns its answer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DB.Progress;
using LanteTra.Common;

namespace DB.Cars
{
    public struct UpgradeDesc
    {
        /// <summary>
        /// False on a default struct and set true by ParseJSON, so parsed entries can be told apart
        /// from empty ones.
        /// </summary>
        public Boolean initialiazed;
        public int id;
        public int positionX;
        public int positionY;
        public int price;

        public String name;
        public String icon;

        public int[] links;

        public ParamsChangedMask affectMask;

        public ResourceNeed resource_0;
        public ResourceNeed resource_1;
        public ResourceNeed resource_2;
        public ResourceNeed resource_3;

        public static UpgradeDesc ParseJSON(Dictionary<string, object> root)
        {
            UpgradeDesc ud = new UpgradeDesc();

            ud.id = root.GetInt("id");
            ud.price = root.GetInt("price");

            ud.icon = root.GetString("icon");

            // An absent or empty icon becomes "unknown".
            if (String.IsNullOrEmpty(ud.icon))
            {
                ud.icon = "unknown";
            }

            ud.name = root.GetString("name");

            ud.positionX = root.GetInt("posX");
            ud.positionY = root.GetInt("posY");
            // The affect value is cast straight to ParamsChangedMask, so stored numbers must match
            // that enum's values.
            ud.affectMask = (ParamsChangedMask)root.GetInt("affect");
            ud.initialiazed = true;

            ud.resource_0 = new ResourceNeed(root.GetInt("resource_0"));
            ud.resource_1 = new ResourceNeed(root.GetInt("resource_1"));
            ud.resource_2 = new ResourceNeed(root.GetInt("resource_2"));
            ud.resource_3 = new ResourceNeed(root.GetInt("resource_3"));

            List<object> linkList = root.GetArray("links");
            // Without a links array, links stays null rather than empty, so callers must check for
            // null.
            if (linkList != null)
            {
                ud.links = new int[linkList.Count];
                for (int i = 0; i < ud.links.Length; i++)
                {
                    ud.links[i] = linkList.GetInt(i);
                }
            }


            return ud;
        }


        public bool CheckReady()
        {
            return Resource.CheckResourcesWithCraft(resource_0, resource_1, resource_2, resource_3);
        }
    }
}
