/*
 * Resource section of the premium shop: it lays out six ResourceSlot tiles in a three-by-two grid
 * and shows a countdown label while ResourceMarket has prices on cooldown. The constructor
 * subscribes to the market's cooldown event and Remove unsubscribes, so the partition has to leave
 * through Remove. When the cooldown ends, the label hides and every slot re-reads its price,
 * animating any change. While the cooldown runs, Update recomputes the remaining time each frame.
 */
using LanteTra;
using LanteTra.UI;
using DB.PremiumShop.Resource;

namespace DB.GUI.PremiumShop
{
    public class ResourcePartition : Partition
    {
        /// <summary>
        /// Filled so that slots[i] holds the slot whose resourceStoreIndex is i, which lets the
        /// cooldown handler refresh them all.
        /// </summary>
        private ResourceSlot[] slots;

        private Label cooldownLabel;
        private bool needUpdateCooldownTimer = false;
        /// <summary>
        /// Absolute end time of the price cooldown; subtracting Application.localTime gives the
        /// time left.
        /// </summary>
        private int priceCooldownTime;
        /// <summary>
        /// Last value rendered, so Update rebuilds the label text only when the remaining time
        /// changes.
        /// </summary>
        private int lastCD;

        public ResourcePartition(Shop owner) : base(owner, ShopPartition.resources)
        {
            cooldownLabel = new Label(new ScreenHeight(0.05f), TextAlign.left, TextVAlign.top).SetColorFilling().
                SetText("").
                Style("width:100%;height:0.09sh;left:0.03sh;top:0.004sh;").
                AppendTo(this) as Label;
            slots = new ResourceSlot[6];

            // Columns are centred at -0.305, 0 and 0.305 screen heights; rows start at 0.075sh and
            // at 0.075 + 0.4118 = 0.4868sh.
            float offset = 0.305f;
            float verticalSpacing = 0.075f;
            float heightSpacing = 0.4118f;

            ResourceSlot slot = null;

            slot = new ResourceSlot(ResourceID.metall).AppendTo(this) as ResourceSlot;
            slots[0] = slot;
            slot.top = new ScreenHeight(verticalSpacing + heightSpacing*0);
            slot.center = new ScreenHeight(-offset);

            slot = new ResourceSlot(ResourceID.aluminium).AppendTo(this) as ResourceSlot;
            slots[1] = slot;
            slot.top = new ScreenHeight(verticalSpacing + heightSpacing*0);
            slot.center = new ScreenHeight(0f);

            slot = new ResourceSlot(ResourceID.plastic).AppendTo(this) as ResourceSlot;
            slots[2] = slot;
            slot.top = new ScreenHeight(verticalSpacing + heightSpacing*0);
            slot.center = new ScreenHeight(offset);


            slot = new ResourceSlot(ResourceID.lubricate).AppendTo(this) as ResourceSlot;
            slots[3] = slot;
            slot.top = new ScreenHeight(verticalSpacing + heightSpacing*1);
            slot.center = new ScreenHeight(-offset);

            slot = new ResourceSlot(ResourceID.chip).AppendTo(this) as ResourceSlot;
            slots[4] = slot;
            slot.top = new ScreenHeight(verticalSpacing + heightSpacing*1);
            slot.center = new ScreenHeight(0f);

            slot = new ResourceSlot(ResourceID.rubber).AppendTo(this) as ResourceSlot;
            slots[5] = slot;
            slot.top = new ScreenHeight(verticalSpacing + heightSpacing*1);
            slot.center = new ScreenHeight(offset);


                                            
            ResourceMarket.onCooldownStateChanged += ResourcepPriceCooldownStateChanged;
            priceCooldownTime = ResourceMarket.priceCooldownTime;
            // A non-zero end time means a cooldown is already running when the partition opens, so
            // the countdown starts right away.
            if(priceCooldownTime != 0)
            {
                needUpdateCooldownTimer = true;
                UpdateCooldownLabel(priceCooldownTime - Application.localTime);
            }
        }

        void ResourcepPriceCooldownStateChanged(bool onCooldown)
        {
            if(onCooldown)
            {
                cooldownLabel.Show();
            }
            else
            {
                cooldownLabel.Hide();
                foreach(ResourceSlot slot in slots)
                {
                    slot.UpdatePrice();
                }
            }

            // The end time is re-read on every state change, since a new purchase can start a
            // fresh cooldown.
            priceCooldownTime = ResourceMarket.priceCooldownTime;
            needUpdateCooldownTimer = onCooldown;

            if(needUpdateCooldownTimer)
            {
                UpdateCooldownLabel(priceCooldownTime - Application.localTime);
            }                
        }

        void UpdateCooldownLabel(int time)
        {            
            lastCD = time;
            // Splits seconds into hours, minutes and seconds, e.g. 3725 gives 1 h with 125 s left
            // over, then 2 min and 5 s.
            int hour = time / 3600;
            int timeWithoutHours = time % 3600;
            int minute = timeWithoutHours / 60;
            int sec = timeWithoutHours % 60;

            cooldownLabel.SetText(Localization.GetFormatetString("shop.resources.priceCooldown", hour, minute, sec));
        }

        public override void Update()
        {
            base.Update();

            if (needUpdateCooldownTimer)
            {                                
                int time = priceCooldownTime - Application.localTime;
                if(lastCD != time)
                {
                     UpdateCooldownLabel(time);
                }
            }
        }

        public override void Remove()
        {
            // Unsubscribing first stops the static market event from keeping this removed
            // partition referenced and calling into it.
            ResourceMarket.onCooldownStateChanged -= ResourcepPriceCooldownStateChanged;
            base.Remove();
        }
    }
}
