using System;
using System.Collections.Generic;
using form;
using data;
using game;
using kairo.unity.ui;
using java.util;

namespace main
{
/// <summary>
/// The depth-sorted drawing of the maps, the map effects (dust, point gains, neighbour bonus
/// marks) and the short messages (popups) over the island.
/// </summary>
public partial class AppData
{
        //===============================================================
        // Depth-sorted drawing
        //===============================================================

        /// <summary>
        /// Object types of InsertGameObject. id, seb, frame and x,y mean, per type:
        /// 1 a person: humans_[seb] element id drawn with its feet at x,y;
        /// 2 a map chip: resChip_ seb at frame;
        /// 3 a map effect: resEffect_ seb at frame;
        /// 4 a game part (cursor, area marks, build frames): resGame_ seb at frame;
        /// 7 a harvest icon: chip model id/1000, harvest index id%1000;
        /// 8 a world map tile: resWorldChip_ seb at frame;
        /// 9 the helicopter's shadow (x,y the map offset);
        /// 11 a vehicle: resVehicle_ seb at frame.
        /// </summary>
        public const int ZOBJ_HUMAN = 1;
        public const int ZOBJ_CHIP = 2;
        public const int ZOBJ_EFFECT = 3;
        public const int ZOBJ_GAME = 4;
        public const int ZOBJ_HARVEST = 7;
        public const int ZOBJ_WORLD_CHIP = 8;
        public const int ZOBJ_HELI = 9;
        public const int ZOBJ_VEHICLE = 11;
        /// <summary>Mask of every object type.</summary>
        public const int ZOBJ_ALL = 0x0FFFFFFF;

        private const int ZO_TYPE = 0;
        private const int ZO_ID = 1;
        private const int ZO_Z = 2;
        private const int ZO_SEB = 3;
        private const int ZO_FRAME = 4;
        private const int ZO_X = 5;
        private const int ZO_Y = 6;
        private const int ZO_ORDER = 7;
        private const int ZO_END = 8;

        private readonly List<int[]>[] zsort_ = { new List<int[]>(), new List<int[]>() };
        private int zsortOrder_;

        public void ClearZSortObjects()
        {
                for (int i = 0; i < zsort_.Length; i++)
                {
                        zsort_[i].Clear();
                }
                zsortOrder_ = 0;
        }

        /// <summary>Queues one object of a layer for drawing in depth order z (smaller is further back).</summary>
        public void InsertGameObject(int layer, int type, int id, int z, int seb, int frame, int x, int y)
        {
                int[] obj = new int[ZO_END];
                obj[ZO_TYPE] = type;
                obj[ZO_ID] = id;
                obj[ZO_Z] = z;
                obj[ZO_SEB] = seb;
                obj[ZO_FRAME] = frame;
                obj[ZO_X] = x;
                obj[ZO_Y] = y;
                obj[ZO_ORDER] = zsortOrder_++;
                zsort_[layer].Add(obj);
        }

        /// <summary>Orders a layer by depth; objects at the same depth keep the order they were queued in.</summary>
        public void Zsort(int layer)
        {
                zsort_[layer].Sort(CompareZsort);
        }

        // Depth first, then queue order (unique in a layer).
        private static int CompareZsort(int[] a, int[] b)
        {
                if (a[ZO_Z] != b[ZO_Z])
                {
                        return a[ZO_Z] < b[ZO_Z] ? -1 : 1;
                }
                return a[ZO_ORDER].CompareTo(b[ZO_ORDER]);
        }

        public void DrawZSortObjects(Graphics g, int layer)
        {
                DrawZSortObjects(g, layer, ZOBJ_ALL);
        }

        /// <summary>Draws a layer's objects in their order, only the types whose bit is set in mask.</summary>
        public void DrawZSortObjects(Graphics g, int layer, int mask)
        {
                List<int[]> list = zsort_[layer];
                for (int i = 0; i < list.Count; i++)
                {
                        int[] o = list[i];
                        int type = o[ZO_TYPE];
                        if ((mask & (1 << type)) == 0)
                        {
                                continue;
                        }
                        DrawZSortObject(g, o);
                        if (depthCheck_ != null)
                        {
                                depthCheck_.AddElement(new int[] { type == ZOBJ_VEHICLE ? 11 : type, o[ZO_X], o[ZO_Z] });
                        }
                }
        }

        private void DrawZSortObject(Graphics g, int[] o)
        {
                int x = o[ZO_X];
                int y = o[ZO_Y];
                switch (o[ZO_TYPE])
                {
                case ZOBJ_HUMAN:
                        {
                                Vector v = humans_[o[ZO_SEB]];
                                if (o[ZO_ID] < v.Size())
                                {
                                        ((Human)v.ElementAt(o[ZO_ID])).Draw(g, x, y);
                                }
                        }
                        break;
                case ZOBJ_CHIP:
                        resChip_.DrawSeb(g, x, y, o[ZO_SEB], o[ZO_FRAME]);
                        break;
                case ZOBJ_EFFECT:
                        resEffect_.DrawSeb(g, x, y, o[ZO_SEB], o[ZO_FRAME]);
                        break;
                case ZOBJ_GAME:
                        resGame_.DrawSeb(g, x, y, o[ZO_SEB], o[ZO_FRAME]);
                        break;
                case ZOBJ_HARVEST:
                        {
                                int model = o[ZO_ID] / 1000;
                                if (CheckLength(chipModel_, model) && chipModel_[model] != null)
                                {
                                        chipModel_[model].DrawHarvestIcon(g, o[ZO_ID] % 1000, x, y);
                                }
                        }
                        break;
                case ZOBJ_WORLD_CHIP:
                        resWorldChip_.DrawSeb(g, x, y, o[ZO_SEB], o[ZO_FRAME]);
                        break;
                case ZOBJ_HELI:
                        player_.DrawHeli(g, x, y, true);
                        break;
                case ZOBJ_VEHICLE:
                        resVehicle_.DrawSeb(g, x, y, o[ZO_SEB], o[ZO_FRAME]);
                        break;
                default:
                        throw new ArgumentException("z-sort type " + o[ZO_TYPE]);
                }
        }

        //===============================================================
        // Map effects
        //===============================================================

        /// <summary>A resEffect_ animation (AddEffect type = its seb), drawn in the depth sorting.</summary>
        private const int EFFECT_KIND_SEB = 0;
        /// <summary>A point gain rising over a chip (AddEffectAddPoint).</summary>
        private const int EFFECT_KIND_POINT = 1;
        /// <summary>A neighbour bonus mark over a chip (AddSetChipEffect).</summary>
        private const int EFFECT_KIND_SET_CHIP = 2;

        private const int EF_KIND = 0;
        private const int EF_TYPE = 1;
        private const int EF_X = 2;
        private const int EF_Y = 3;
        private const int EF_WAIT = 4;
        private const int EF_FRAME = 5;
        private const int EF_VALUE = 6;
        private const int EF_END = 7;

        /// <summary>Frames a point gain or a bonus mark stays up.</summary>
        public const int EFFECT_TEXT_FRAMES = 30;
        /// <summary>resCom_ seb of the point icons (frame = Player.POINT).</summary>
        public const int SEB_POINT_ICON = 44;
        /// <summary>resCom_ seb of the small digits.</summary>
        public const int SEB_NUM_SMALL = 48;
        /// <summary>resGame_ seb of the bonus marks: frame param*2, +1 for a loss.</summary>
        public const int SEB_SET_CHIP = 50;

        private readonly List<int[]> effects_ = new List<int[]>();

        private int[] NewEffect(int kind, int type, int x, int y, int wait, int value)
        {
                int[] e = new int[EF_END];
                e[EF_KIND] = kind;
                e[EF_TYPE] = type;
                e[EF_X] = x;
                e[EF_Y] = y;
                e[EF_WAIT] = wait;
                e[EF_VALUE] = value;
                lock (effects_)
                {
                        effects_.Add(e);
                }
                return e;
        }

        /// <summary>Plays map effect type (a resEffect_ seb) at map position x,y after wait frames.</summary>
        public void AddEffect(int type, int x, int y, int wait)
        {
                NewEffect(EFFECT_KIND_SEB, type, x, y, wait, 0);
        }

        /// <summary>Shows "+value" of a point type rising from map position x,y.</summary>
        public void AddEffectAddPoint(Player.POINT type, int value, int x, int y)
        {
                NewEffect(EFFECT_KIND_POINT, (int)type, x, y, 0, value);
        }

        /// <summary>Shows the neighbour bonus of parameter param (value up or down) over a chip after wait frames.</summary>
        public void AddSetChipEffect(int param, int value, int x, int y, int wait)
        {
                NewEffect(EFFECT_KIND_SET_CHIP, param, x, y, wait, value);
        }

        public void RemoveSetChipEffect()
        {
                lock (effects_)
                {
                        for (int i = effects_.Count - 1; 0 <= i; i--)
                        {
                                if (effects_[i][EF_KIND] == EFFECT_KIND_SET_CHIP)
                                {
                                        effects_.RemoveAt(i);
                                }
                        }
                }
        }

        /// <summary>True while a map effect of type plays (or waits to play).</summary>
        public bool SearchEffect(int type)
        {
                lock (effects_)
                {
                        for (int i = 0; i < effects_.Count; i++)
                        {
                                int[] e = effects_[i];
                                if (e[EF_KIND] == EFFECT_KIND_SEB && e[EF_TYPE] == type)
                                {
                                        return true;
                                }
                        }
                        return false;
                }
        }

        /// <summary>Advances the map effects one frame and drops the finished ones.</summary>
        public void UpdataEffect()
        {
                lock (effects_)
                {
                        for (int i = effects_.Count - 1; 0 <= i; i--)
                        {
                                int[] e = effects_[i];
                                if (0 < e[EF_WAIT])
                                {
                                        e[EF_WAIT]--;
                                        continue;
                                }
                                e[EF_FRAME]++;
                                int life = e[EF_KIND] == EFFECT_KIND_SEB ? GetEffectMaxFrame(e[EF_TYPE]) : EFFECT_TEXT_FRAMES;
                                if (life <= e[EF_FRAME])
                                {
                                        effects_.RemoveAt(i);
                                }
                        }
                }
        }

        /// <summary>Queues the playing effect animations for the depth sorting of the map.</summary>
        public void RegistZSortEffect(int ofsX, int ofsY)
        {
                lock (effects_)
                {
                        foreach (int[] e in effects_)
                        {
                                if (e[EF_KIND] != EFFECT_KIND_SEB || 0 < e[EF_WAIT])
                                {
                                        continue;
                                }
                                // One past the chip's own key, so the dust covers the chip it rises from.
                                InsertGameObject(0, ZOBJ_EFFECT, e[EF_TYPE], e[EF_Y] + ofsY + 1, e[EF_TYPE], e[EF_FRAME], e[EF_X] + ofsX, e[EF_Y] + ofsY);
                        }
                }
        }

        /// <summary>Draws the point gains and bonus marks over the home map.</summary>
        public void DrawMainAreaEffect(Graphics g, int ofsX, int ofsY)
        {
                lock (effects_)
                {
                        foreach (int[] e in effects_)
                        {
                                if (e[EF_KIND] == EFFECT_KIND_SEB || 0 < e[EF_WAIT])
                                {
                                        continue;
                                }
                                // Both rise one pixel every two frames.
                                int x = e[EF_X] + ofsX;
                                int y = e[EF_Y] + ofsY - e[EF_FRAME] / 2;
                                int value = e[EF_VALUE];
                                if (e[EF_KIND] == EFFECT_KIND_POINT)
                                {
                                        resCom_.DrawSeb(g, x - 12, y, SEB_POINT_ICON, e[EF_TYPE]);
                                        DrawNumImage(g, SEB_NUM_SMALL, "+", value, string.Empty, x, y, 0, 0);
                                }
                                else
                                {
                                        resGame_.DrawSeb(g, x, y, SEB_SET_CHIP, e[EF_TYPE] * 2 + (value < 0 ? 1 : 0));
                                }
                        }
                }
        }

        //===============================================================
        // Effect sets (resEffect_)
        //===============================================================

        public int GetEffectMaxFrame(int seb)
        {
                return resEffect_.seb[seb].GetMaxFrame();
        }

        /// <summary>True on the frame where effect seb strikes: its middle frame.</summary>
        public bool CheckEffectHit(int seb, int frame)
        {
                return frame == GetEffectMaxFrame(seb) / 2;
        }

        public void DrawEffect(Graphics g, int x, int y, int seb, int frame)
        {
                resEffect_.DrawSeb(g, x, y, seb, frame);
        }

        /// <summary>Draws effect seb at its own running frame and advances it; flip mirrors it.</summary>
        public void DrawEffect(Graphics g, int x, int y, int seb, bool flip)
        {
                Seb s = resEffect_.seb[seb];
                s.Frame();
                resEffect_.DrawSeb(g, x, y, seb, s.GetCurFrame(), flip ? 1 : 0);
        }

        /// <summary>Draws effect seb at frame with a flip mode, at double size when large, with alpha (0 = opaque).</summary>
        public void DrawEffect(Graphics g, int x, int y, int seb, int frame, int flip, bool large, int alpha)
        {
                resEffect_.DrawSeb(g, x, y, seb, frame, flip, alpha, large ? 2 : 0);
        }

        //===============================================================
        // Popups
        //===============================================================

        /// <summary>Frames a popup message stays.</summary>
        public const int POPUP_FRAMES = 40;
        private const int POPUP_WIDTH = 230;
        private const int POPUP_HEIGHT = 18;

        private readonly List<string> popups_ = new List<string>();
        private int popupFrame_;

        /// <summary>Queues a short message; they show one after another over the island.</summary>
        public void AddPopup(string text)
        {
                lock (popups_)
                {
                        popups_.Add(text);
                }
        }

        public void RemoveAllPopup()
        {
                lock (popups_)
                {
                        popups_.Clear();
                        popupFrame_ = 0;
                }
        }

        /// <summary>Counts down the message showing; the next one follows.</summary>
        public void UpdataPopup()
        {
                lock (popups_)
                {
                        if (popups_.Count == 0)
                        {
                                return;
                        }
                        popupFrame_++;
                        if (POPUP_FRAMES <= popupFrame_)
                        {
                                popups_.RemoveAt(0);
                                popupFrame_ = 0;
                        }
                }
        }

        /// <summary>Draws the message showing in a bar at x,y (x the left of the 240-wide area).</summary>
        public void DrawPopup(Graphics g, int x, int y)
        {
                string text;
                lock (popups_)
                {
                        if (popups_.Count == 0)
                        {
                                return;
                        }
                        text = popups_[0];
                }
                int left = x + (240 - POPUP_WIDTH) / 2;
                g.SetColor(COLOR_WINDOW_FRAME);
                g.FillRect(left, y, POPUP_WIDTH, POPUP_HEIGHT);
                g.SetColor(0xFFFFFF);
                g.DrawString(text, x + 120, y + 3, Graphics.TOP | Graphics.HCENTER);
        }

        /// <summary>Drops the effects, messages and sort lists of a finished game.</summary>
        private void ClearGameObjects()
        {
                lock (effects_)
                {
                        effects_.Clear();
                }
                RemoveAllPopup();
                ClearZSortObjects();
        }
}
}
