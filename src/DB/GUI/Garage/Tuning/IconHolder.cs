/*
 * Builds a scrollable upgrade tree for the selected car, with one TreeElement per initialized
 * upgrade entry placed around a central slot and one Connector per distinct linked pair. The
 * constructor first places nodes and gathers the scroll bounds from their positions. A second pass
 * then aims, trims and colors each connector, and moves disabled neighbours of installed nodes to
 * ready or available. UpgradeInstalled later updates those states and colors in place. A finger
 * drag scrolls the holder, stretches past the bounds through a curve, and animates back on
 * release.
 */
using DB.Cars;
using LanteTra.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DB.GUI.Garage.Tuning
{
    public class IconHolder : LanteTra.UI.Rect
    {
        /// <summary>
        /// Connectors look elements up by upgrade id, so an upgrade's id serves as its index here.
        /// Slot 0 and the slots of uninitialized upgrades stay null; id 0 stands for the central
        /// slot.
        /// </summary>
        public TreeElement[] treeElements;
        /// <summary>
        /// Holds one connector per unordered pair of linked ids, deduplicated through GetHash.
        /// </summary>
        List<Connector> connectors;
        Element iconsHolder;
        /// <summary>
        /// Centre of the holder in pixels; links whose source is 0 start here.
        /// </summary>
        Vector2 middlePosition;

        /// <summary>
        /// Icon radius in pixels, trimmed from connector ends so lines stop at the icon edge.
        /// </summary>
        float circleRatius;
        float centerCircleRadius;

        /// <summary>
        /// Scroll range for iconsHolder, computed in the constructor and always clamped to include
        /// 0.
        /// </summary>
        Vector2 scrollMax;
        Vector2 scrollMin;
        /// <summary>
        /// Raw accumulated drag, which may leave the scroll range; the displayed scroll is derived
        /// from it.
        /// </summary>
        Vector2 virtualScrolling;

        /// <summary>
        /// Maps how far the drag passes a bound to the extra scroll actually shown, which gives the
        /// rubber-band resistance.
        /// </summary>
        AnimationCurve scrollMarginCurve;
        /// <summary>
        /// Set from finger down until release, or until the bounce animation ends, so that a second
        /// touch cannot attach more handlers.
        /// </summary>
        bool scrollLocked;

        MenuTuningTree tunigTool;

        static Color color_link_unavailable = new Color(0.7f, 0.7f, 0.7f);
        static Color color_link_available = new Color(0.541f, 0.541f, 0.98f);
        static Color color_link_installed = new Color(0f, 1f, 0f);

        public IconHolder(MenuTuningTree parent)
        {
            Atlas atlas = MenuTuningTree.textureAtlas;

            // The holder fills the parent container, and a finger down on it starts drag
            // scrolling.
            iconsHolder = new LanteTra.UI.Rect().Style("color:#fff2;width:100%;height:100%;pixel-correction:0.21,0,0.15,0#sh;").AppendTo(parent.container).OnFingerDown(OnHolderFingerDown).SetName("icon holder");
            var treeData = Car.selected.prefab.GetUpgradesList();
            treeElements = new TreeElement[treeData.Length];


            float screenHeight = UnityEngine.Screen.height;
            float screenWidth = UnityEngine.Screen.width;

            // Worked example on a 1920x1080 screen: the holder is 960x691.2 with its centre at
            // (480, 345.6). Both offsets are 183.6, so the grid is square. An upgrade at positionX
            // 2, positionY -1 lands at (847.2, 162).
            float holderHeight = screenHeight * 0.64f;
            float holderWidth = screenWidth * 0.50f;

            float holderCenterH = holderWidth * 0.5f;
            float holderCenterV = holderHeight * 0.5f;

            float offsetX = screenHeight * 0.17f;
            float offsetY = screenHeight * 0.17f;


            // At a height of 1080 these come to 91.8 (node) and 118.8 (centre slot).
            circleRatius = screenHeight * 0.085f;
            centerCircleRadius = screenHeight * 0.11f;

            middlePosition = new Vector2(holderCenterH, holderCenterV);

            HashSet<int> hashtable = new HashSet<int>();
            connectors = new List<Connector>(50);

            // Seeded with opposite extremes so the first node overrides them. With no initialized
            // upgrades, the clamps further down reduce both to 0.
            scrollMax = new Vector2(-9999, -9999);
            scrollMin = new Vector2(9999, 9999);

            var car = Car.selected;

            // Starts at 1 because entry 0 is the centre, which never gets a TreeElement.
            for (int i = 1; i < treeElements.Length; i++)
            {
                var upgrade = treeData[i];

                if(upgrade.initialiazed)
                {
                    var el = new TreeElement(iconsHolder, upgrade);

                    // Installed upgrades are marked now; other nodes keep the state a new
                    // TreeElement starts with until the connector pass.
                    if (car.GetUpgradeState(upgrade.id))
                    {
                        el.state = ElementState.installed;
                    }

                    treeElements[i] = el;

                    var position = new Vector2(
                        holderCenterH + offsetX * upgrade.positionX,
                        holderCenterV + offsetY * upgrade.positionY);

                    el.SetPosition(position);

                    // These four checks widen the bounds to cover every placed node.
                    if(position.x > scrollMax.x)
                    {
                        scrollMax.x = position.x;
                    }

                    if (position.x < scrollMin.x)
                    {
                        scrollMin.x = position.x;
                    }

                    if (position.y > scrollMax.y)
                    {
                        scrollMax.y = position.y;
                    }

                    if (position.y < scrollMin.y)
                    {
                        scrollMin.y = position.y;
                    }

                    var links = upgrade.links;

                    if (!(links is null))
                    {
                        for (int j = 0; j < links.Length; j++)
                        {
                            // The pair is hashed independently of order, so A→B and B→A yield a
                            // single connector, and the first direction seen becomes
                            // linkSource/linkDest.
                            var hash = GetHash(upgrade.id, links[j]);

                            if (!hashtable.Contains(hash))
                            {
                                // The length of 250 is replaced in the second pass, once both
                                // endpoints are placed.
                                Connector connector = (new Connector(upgrade.id, links[j]).SetLength(250f).Style("middle:0px;center:0px;").AppendTo(iconsHolder)) as Connector;
                                connectors.Add(connector);

                                hashtable.Add(hash);
                            }
                        }
                    }
                }

            }

            // Worked example at 1080p: spc is 162 and the highest node x is 847.2. scrollMax.x
            // becomes 847.2 + 162 − 1920 = −910.8, which the clamp below raises to 0, so content
            // narrower than the screen cannot scroll right.
            float spc = screenHeight * 0.15f;

            scrollMin.x -= spc;
            scrollMin.y -= spc;

            scrollMax.x += spc - screenWidth;
            scrollMax.y += spc - holderHeight;

            // The clamps keep scrollMin ≤ 0 ≤ scrollMax, so the resting scroll of 0 is always
            // inside the range.
            if(scrollMin.x > 0)
            {
                scrollMin.x = 0;
            }

            if (scrollMin.y > 0)
            {
                scrollMin.y = 0;
            }

            if (scrollMax.x < 0)
            {
                scrollMax.x = 0;
            }

            if (scrollMax.y < 0)
            {
                scrollMax.y = 0;
            }


            // This pass runs after every node is placed so both ends of each connector have final
            // positions. Color checks later in a branch override earlier ones.
            for (int i = 0; i < connectors.Count; i++)
            {
                var connector = connectors[i];

                // A source of 0 means the link starts at the central slot.
                var p1 = connector.linkSource == 0 ? middlePosition : treeElements[connector.linkSource].position;
                var p2 = treeElements[connector.linkDest].position;

                var dist = p2 - p1;
                var d = dist.magnitude;
                var normalizedDist = dist.normalized;

                // Example: from the centre (480, 345.6) to (847.2, 162) the distance is about
                // 410.5. The start moves out by 118.8, and the length becomes 410.5 − 91.8 − 118.8
                // ≈ 199.9.
                if(connector.linkSource == 0)
                {
                    p1 += normalizedDist * centerCircleRadius;
                    connector.SetLength(d - circleRatius - centerCircleRadius);

                    var target = treeElements[connector.linkDest];

                    // Any non-installed node linked from the centre is reachable at once, as ready
                    // when CheckReady passes and available otherwise.
                    if(target.state != ElementState.installed)
                    {
                        if (target.upgrade.CheckReady())
                        {
                            target.state = ElementState.ready;            
                        }
                        else
                        {
                            target.state = ElementState.available;                 
                        }
                    }

                    // Ready and available share the same link color.
                    if (target.state == ElementState.available)
                    {
                        connector.SetConnectorColor(color_link_available);                       
                    }

                    if (target.state == ElementState.ready)
                    {
                        connector.SetConnectorColor(color_link_available);
                    }

                    if (target.state == ElementState.installed)
                    {
                        connector.SetConnectorColor(color_link_installed);
                    }
                }
                else
                {
                    // Node-to-node links are trimmed by one icon radius at each end.
                    p1 += normalizedDist * circleRatius;
                    connector.SetLength(d - circleRatius * 2);

                    var target = treeElements[connector.linkDest];
                    var source = treeElements[connector.linkSource];

                    // An installed end opens a disabled other end. Because states change as
                    // connectors are visited, a node promoted here counts as non-disabled for
                    // every later connector.
                    if(target.state == ElementState.installed && source.state == ElementState.disabled)
                    {
                        if(source.upgrade.CheckReady())
                        {
                            source.state = ElementState.ready;                    
                        }
                        else
                        {
                            source.state = ElementState.available;                           
                        }
                        connector.SetConnectorColor(color_link_available);
                    }

                    if (target.state == ElementState.disabled && source.state == ElementState.installed)
                    {
                        if (target.upgrade.CheckReady())
                        {
                            target.state = ElementState.ready;                           
                        }
                        else
                        {
                            target.state = ElementState.available;                       
                        }
                        connector.SetConnectorColor(color_link_available);
                    }

                    // Any link still touching a disabled node is drawn grey, overriding the colors
                    // above.
                    if (target.state == ElementState.disabled || source.state == ElementState.disabled)
                    {
                        connector.SetConnectorColor(color_link_unavailable);
                    }

                    if (target.state == ElementState.installed && source.state == ElementState.installed)
                    {
                        connector.SetConnectorColor(color_link_installed);
                    }

                    if(target.state == ElementState.available || target.state == ElementState.ready)
                    {
                        if(source.state == ElementState.available || source.state == ElementState.ready)
                        {
                            connector.SetConnectorColor(color_link_available);
                        }
                    }
                }

                // The connector is anchored at the trimmed start and rotated by the direction
                // angle in degrees; for the example direction (367.2, −183.6), Atan2 gives about
                // −26.57°.
                connector.left = new Unit(p1.x);
                connector.top = new Unit(p1.y);

                float angle = (float)Math.Atan2(normalizedDist.y, normalizedDist.x);
                connector.rotationAngle = (180f / (float)Math.PI) * angle;
            }

            // The slot's size value is multiplied by screen height, so it is treated as a fraction
            // of it; halving that centres the slot on the holder centre.
            var middleSlot = new TexturedRect().SetSprite(atlas["slot.middle"], SpriteSetMode.textureAndSize).AppendTo(iconsHolder);
            middleSlot.left = new Unit(holderCenterH - middleSlot.width.value * screenHeight * 0.5f);
            middleSlot.top = new Unit(holderCenterV - middleSlot.height.value * screenHeight * 0.5f);


            // The curve is parsed from serialized keys and evaluated on the overshoot distance
            // while dragging.
            scrollMarginCurve = LanteTra.Tools.Unity.Common.CurveDeserealize("0.2795609:0:0.674729:0.674729;298.202:99.64097:0.04715107:0.04715107");

            tunigTool = parent;
        }

        /// <summary>
        /// Marks one upgrade installed and recolors only the connectors touching it, judged by the
        /// state of the opposite end. Elements in the ready state are then re-checked, since the
        /// install may change what CheckReady reports.
        /// </summary>
        public void UpgradeInstalled(int upgrade)
        {
            // Ids without an element, such as uninitialized entries, are ignored.
            if(treeElements[upgrade] is null) return;

            treeElements[upgrade].state = ElementState.installed;

            for (int i = 0; i < connectors.Count; i++)
            {
                var connector = connectors[i];
                var continues = false;
                // Despite its name, this holds the opposite endpoint of the connector, which is
                // null when that end is the central slot.
                TreeElement source = null;


                if(connector.linkSource == upgrade)
                {
                    continues = true;
                    source = treeElements[connector.linkDest];
                }
                else if(connector.linkDest == upgrade)
                {
                    continues = true;
                    source = treeElements[connector.linkSource];              
                }

                if (continues)
                {
                    if (source is null)
                    {
                        // A null opposite end is the central slot, so the link counts as
                        // installed.
                        connector.SetConnectorColor(color_link_installed);
                    }
                    else if (source.state == ElementState.disabled)
                    {
                        if (source.upgrade.CheckReady())
                        {
                            source.state = ElementState.ready;
                        }
                        else
                        {
                            source.state = ElementState.available;
                        }
                        connector.SetConnectorColor(color_link_available);
                    }
                    else if (source.state == ElementState.available)
                    {
                        // An already available neighbour keeps its state and its connector color.
                        continue;
                    }
                    else if (source.state == ElementState.installed)
                    {
                        connector.SetConnectorColor(color_link_installed);
                    }
                }
            }

            // update ready status
            for(int i = 0; i < treeElements.Length; i ++)
            {
                var el = treeElements[i];

                if (el is null) continue;

                if(el.state == ElementState.ready)
                {
                    if(!el.upgrade.CheckReady())
                    {
                        el.state = ElementState.available;
                    }
                }
            }
        }

        /// <summary>
        /// Builds an order-independent key: the smaller id goes in the high bits and the larger in
        /// the low 8 bits, so (5, 3) and (3, 5) both give 3&lt;&lt;8|5 = 773. Keys stay distinct
        /// only while ids fit in 8 bits.
        /// </summary>
        private int GetHash(int id1, int id2)
        {
            if (id2 < id1)
            {
                var t = id1;
                id1 = id2;
                id2 = t;
            }

            return id1 << 8 | id2;
        }

        /// <summary>
        /// Attaches update and end handlers to this touch only. The lock stops later touches from
        /// stacking handlers until the drag and any bounce-back finish.
        /// </summary>
        private void OnHolderFingerDown(Element sender, LanteTra.UI.Event evnt)
        {
            var touch = evnt.touchState;

            if (scrollLocked) return;

            scrollLocked = true;

            touch.onUpdate += (f) =>
            {
                // Subtracting the delta makes the content follow the finger.
                virtualScrolling -= f.deltaPosition;

                if(virtualScrolling.x < scrollMin.x)
                {
                    // Past a bound, the shown scroll is the bound plus the curve's output for the
                    // overshoot, so extra drag moves the content less.
                    iconsHolder.scrollX = scrollMin.x - scrollMarginCurve.Evaluate(scrollMin.x - virtualScrolling.x);
                }
                else if (virtualScrolling.x > scrollMax.x)
                {
                    iconsHolder.scrollX = scrollMax.x + scrollMarginCurve.Evaluate(virtualScrolling.x - scrollMax.x);
                }
                else
                {
                    iconsHolder.scrollX = virtualScrolling.x;
                }

                if (virtualScrolling.y < scrollMin.y)
                {
                    iconsHolder.scrollY = scrollMin.y - scrollMarginCurve.Evaluate(scrollMin.y - virtualScrolling.y);
                }
                else if (virtualScrolling.y > scrollMax.y)
                {
                    iconsHolder.scrollY = scrollMax.y + scrollMarginCurve.Evaluate(virtualScrolling.y - scrollMax.y);
                }
                else
                {
                    iconsHolder.scrollY = virtualScrolling.y;
                }           
            };

            touch.onEnded += (f) =>
            {
                // On release, a drag left beyond the range is clamped back and animated over 0.18
                // s; the lock opens only when that animation completes.
                bool anim = false;

                if (virtualScrolling.x < scrollMin.x)
                {
                    virtualScrolling.x = scrollMin.x;
                    anim = true;
                }

                if (virtualScrolling.x > scrollMax.x)
                {
                    virtualScrolling.x = scrollMax.x;
                    anim = true;
                }

                if (virtualScrolling.y < scrollMin.y)
                {
                    virtualScrolling.y = scrollMin.y;
                    anim = true;
                }

                if (virtualScrolling.y > scrollMax.y)
                {
                    virtualScrolling.y = scrollMax.y;
                    anim = true;
                }


                if(anim)
                {
                    iconsHolder.Animate(0.18f, () =>
                    {
                        scrollLocked = false;
                    }, new LanteTra.UI.Animations.Scrolling(virtualScrolling));
                }
                else
                {
                    scrollLocked = false;
                }
            };
        }

        /// <summary>
        /// Tree elements are removed explicitly before the base removal, skipping null slots.
        /// </summary>
        public override void Remove()
        {
            for(int i = 0; i < treeElements.Length; i ++)
            {
                var node = treeElements[i];

                if (node != null)
                {
                    node.Remove();
                }
            }

            base.Remove();
        }
    }
}
