/*
 * Builds a popup list of text rows and places it at the cursor. A ContextMenu subclass supplies
 * the rows through GetItems. ShowOnElement lays them out in one root-level container sized to the
 * widest label, shifts it to stay on screen, and keeps it in menuElement until CloseMenu removes
 * it. Get<T> hands out one cached instance per subclass type, so all callers of the same type
 * share one open menu. The click handler opens the menu and the body handler closes it.
 */
using System;
using System.Collections.Generic;
using LanteTra.UI.Animations;
using UnityEngine;

namespace LanteTra.UI
{
    /// <summary>
    /// Data for one menu row: the label text shown and an EventHandler stored with it.
    /// </summary>
    public class ContextMenuItem {
        public string text;
        public EventHandler handler;

        public ContextMenuItem(string text, EventHandler handler)
        {
            this.text = text;
            this.handler = handler;
        }
    }
    
    public class ContextMenu
    {
        /// <summary>
        /// Holds the container of the open menu, or null when no menu is open.
        /// </summary>
        private Element menuElement;

        public ContextMenu()
        {
        }

        /// <summary>
        /// Any menu already open is removed first, so each instance shows at most one menu at a
        /// time.
        /// </summary>
        private void ShowOnElement(Element element)
        {   
            if (menuElement != null) {
                CloseMenu();
            }
            
            var items = GetItems(element);

            // Rows start 7px from the top, are 25px tall and are spaced 27px apart, which leaves a
            // 2px gap between rows.
            int verticalPadding = 7;
            int itemHeight = 25;
            int itemVSpace = 27;

            // The container is appended to the root with z-index 200. Its size and position are
            // set only after every label has been measured.
            var container = new TexturedRect()
                .Style(
                    @"color:#000;z-index:200;"
                )
                .AppendToRoot();

            // The menu is at least 150px wide before padding is added.
            float menuWidth = 150;

            for (var i = 0; i < items.Count; i++)
            {
                var item = items[i];

                // Each row's top is 7 + 27*i, so the third row (i = 2) sits at 61px.
                var z = new TexturedRect()
                    .Style(
                        "width:100%;height:"+itemHeight+"px;top:"+(verticalPadding+(itemVSpace*i))+"px;pixel-correction:0,7,0,7;color:#333;"
                    )
                    .AppendTo(container);

                var labelElement = new Label(new Unit(17), TextAlign.left, TextVAlign.top, null)
                    .SetAutosize(false, false)
                    .SetTextAreaSize(new Vector2(500, 25))
                    .SetText(item.text)
                    .SDF_SetThreshold(0.2F, 0.5F)
                    .Style("top:0px;left:10px;width:100%;height:100%;")
                    .AppendTo(z) as Label;

                // The menu widens to the widest label's calculated text width.
                var labelWidth = labelElement.fontParams.calculatedSize.x;
                if (menuWidth < labelWidth)
                {
                    menuWidth = labelWidth;
                }
            }

            
            // Padding is added after measuring, so a widest label of 180 gives 215. If every label
            // is narrower than 150, the menu is 185.
            menuWidth += 35;
            
            // The height covers top and bottom padding plus one spacing per row, so 3 items give
            // 14 + 81 = 95.
            var containerHeight = verticalPadding * 2 + items.Count * itemVSpace;
            container.width = new Unit(menuWidth);
            container.height = new Unit(containerHeight);

            var pos = Cursor.position;
            
            // If the menu would overflow the right edge, it opens to the left of the cursor. For
            // example, cursor x 900 with width 185 on a 1024-wide screen becomes 715.
            if (pos.x + menuWidth > CameraGUI.width) {
                pos.x -= menuWidth;
            }

            // The same rule applies vertically: the menu opens above the cursor if it would pass
            // the bottom edge.
            if (pos.y + containerHeight > CameraGUI.height) {
                pos.y -= containerHeight;
            }
            
            container.left = new Unit(pos.x);
            container.top = new Unit(pos.y);

            // The container is stored so that CloseMenu or the next ShowOnElement call can remove
            // it.
            menuElement = container;
        }

        private void CloseMenu()
        {
            // Removes the open container and clears the reference, so this expects a menu to be
            // open.
            menuElement.Remove();
            menuElement = null;
        }
        
        
        // SECTION: Static API
        private static Dictionary<Type, ContextMenu> menuByType = new Dictionary<Type, ContextMenu>(10);

        /// <summary>
        /// Subclasses override this to supply the rows for the clicked element. ShowOnElement reads
        /// Count from the result and indexes into it, so an override must return a list.
        /// </summary>
        protected virtual List<ContextMenuItem> GetItems(Element element)
        {
            return null;
        }
        
        /// <summary>
        /// Returns the single shared instance for T from the static menuByType cache. It creates
        /// the instance with new() and stores it on the first request.
        /// </summary>
        public static ContextMenu Get<T>() where T : ContextMenu, new()
        {
            Type t = typeof(T);
            if (menuByType.ContainsKey(t))
            {
                return menuByType[t];
            }

            T menu = new T();
            menuByType[t] = menu;

            return menu;
        }

        internal void AppendToElement(Element target)
        {
        }

        internal void RemoveFromElement(Element target)
        {
            
        }

        /// <summary>
        /// Ignores clicks whose default action was canceled. Otherwise it stops propagation so
        /// ancestors do not also get the click, then opens the menu.
        /// </summary>
        private void ElementOnClick(Element sender, Event evnt)
        {
            if (evnt.defaultCanceled)
            {
                return;
            }
            evnt.StopPropagation();
            ShowOnElement(sender);
        }

        /// <summary>
        /// Logs whether a menu is currently held, then closes it.
        /// </summary>
        private void ElementOnBody(Element sender, Event evnt)
        {
            Debug.Log("this.menuElement "+(this.menuElement != null));
            CloseMenu();
        }
    }
}
