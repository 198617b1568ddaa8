using System;
using form;
using data;
using kairo.unity.ui;
using java.lang;
using surface;

namespace main
{
/// <summary>
/// Drawing helpers shared by the forms: windows and boxes, balloons, gauges, tiled strips and
/// numbers made of digit images.
/// </summary>
public partial class AppData
{
        /// <summary>resCom_ seb of the balloon (speech bubble) and of the icons drawn in it (frame = icon).</summary>
        public const int SEB_BALLOON = 8;
        public const int SEB_BALLOON_ICON = 7;
        /// <summary>resCom_ seb of the equipment slot star.</summary>
        public const int SEB_STAR = 11;
        /// <summary>resCom_ seb of the small digits drawn on research icons.</summary>
        public const int SEB_NUM_RESEARCH = 57;
        /// <summary>Height of a window's title bar.</summary>
        public const int WINDOW_TITLE_HEIGHT = 16;

        //===============================================================
        // Text numbers
        //===============================================================

        /// <summary>value with a comma every three digits, e.g. -1234567 as "-1,234,567".</summary>
        public static string CommaSeparate(long value)
        {
                return MyFormBase.Unit(value, true);
        }

        /// <summary>DrawCommaNum right-aligned at x.</summary>
        public int DrawCommaNum(Graphics g, int seb, long value, int x, int y)
        {
                return DrawCommaNum(g, seb, value, x, y, 4);
        }

        //===============================================================
        // Windows and boxes
        //===============================================================

        private static int GameWidth()
        {
                GameView view = SurfaceManager.view_;
                return view != null ? view.GetGameWidth() : 240;
        }

        private static int GameHeight()
        {
                GameView view = SurfaceManager.view_;
                return view != null ? view.GetGameHeight() : 240;
        }

        /// <summary>
        /// A titled window of width x height, centred on the game view and moved down by top.
        /// With origin the drawing origin is left at the window's top left (content from y 18);
        /// without it, at the left of the centred 240-wide area and the top of the view.
        /// </summary>
        public void DrawWindow(Graphics g, int width, int height, int top, string title, bool origin)
        {
                int x = (GameWidth() - width) / 2;
                int y = (GameHeight() - height) / 2 + top;
                g.SetOrigin(x, y);
                g.SetColor(COLOR_WINDOW_FRAME);
                g.FillRect(0, 0, width, height);
                g.SetColor(COLOR_WINDOW_BG);
                g.FillRect(2, WINDOW_TITLE_HEIGHT + 2, width - 4, height - WINDOW_TITLE_HEIGHT - 4);
                if (title != null && 0 < title.Length)
                {
                        g.SetColor(0xFFFFFF);
                        g.DrawString(kairo.unity.util.Language.LT(title, string.Empty), width / 2, 2, Graphics.TOP | Graphics.HCENTER);
                }
                if (!origin)
                {
                        g.SetOrigin((GameWidth() - 240) / 2, 0);
                }
        }

        /// <summary>A window without a title bar at x,y (in the current origin).</summary>
        public void DrawMiniWindow(Graphics g, int x, int y, int width, int height)
        {
                g.SetColor(COLOR_WINDOW_FRAME);
                g.FillRect(x, y, width, height);
                g.SetColor(COLOR_WINDOW_BG);
                g.FillRect(x + 2, y + 2, width - 4, height - 4);
        }

        /// <summary>A framed content box at x,y of width x height.</summary>
        public void DrawBox(Graphics g, int x, int y, int width, int height)
        {
                g.SetColor(COLOR_BOX_BG);
                g.FillRect(x, y, width, height);
                g.SetColor(COLOR_BOX_FRAME);
                g.DrawRect(x, y, width - 1, height - 1);
        }

        /// <summary>A framed content box given by its edges (both edges inside the box).</summary>
        public void DrawBoxOrignal(Graphics g, int left, int top, int right, int bottom)
        {
                DrawBox(g, left, top, right - left + 1, bottom - top + 1);
        }

        /// <summary>A speech balloon with icon (a frame of the balloon icons) standing on x,y.</summary>
        public void DrawBalloon(Graphics g, int icon, int x, int y)
        {
                resCom_.DrawSeb(g, x, y, SEB_BALLOON, 0);
                resCom_.DrawSeb(g, x, y, SEB_BALLOON_ICON, icon);
        }

        /// <summary>The balloon moved by ofsX, ofsY from x,y.</summary>
        public void DrawBalloon(Graphics g, int icon, int x, int y, int ofsX, int ofsY)
        {
                DrawBalloon(g, icon, x + ofsX, y + ofsY);
        }

        //===============================================================
        // Gauges and strips
        //===============================================================

        /// <summary>A resCom_ gauge: frame 0 is the empty gauge, frame 1 drawn over it up to ratio percent.</summary>
        public void DrawMater(Graphics g, int seb, int x, int y, int ratio)
        {
                DrawMater(g, resCom_, seb, x, y, ratio);
        }

        public void DrawMater(Graphics g, ResourceManager res, int seb, int x, int y, int ratio)
        {
                int[] rect = res.seb[seb].GetBoundingRect();
                int w = rect[2] * Clamp(ratio, 0, 100) / 100;
                res.DrawSeb(g, x, y, seb, 0);
                if (w <= 0)
                {
                        return;
                }
                g.ClipRect(x + rect[0], y + rect[1], w, rect[3], true);
                try
                {
                        res.DrawSeb(g, x, y, seb, 1);
                }
                finally
                {
                        g.PopClip();
                }
        }

        /// <summary>A gauge stretched to width: frame 0 tiled over all of it, frame 1 over per percent.</summary>
        public void DrawScaleMater(Graphics g, ResourceManager res, int seb, int x, int y, int per, int width)
        {
                DrawRepeat(g, res, seb, 0, x, y, -1, x + width);
                int w = width * Clamp(per, 0, 100) / 100;
                if (0 < w)
                {
                        DrawRepeat(g, res, seb, 1, x, y, -1, x + w);
                }
        }

        /// <summary>DrawRepeat up to the right of the 240-wide area.</summary>
        public void DrawRepeat(Graphics g, ResourceManager res, int seb, int frame, int x, int y, int part)
        {
                DrawRepeat(g, res, seb, frame, x, y, part, 240);
        }

        /// <summary>
        /// Tiles a frame of seb (or only its part, when part is not negative) from x to the right
        /// until endX, the last tile cut at endX.
        /// </summary>
        public void DrawRepeat(Graphics g, ResourceManager res, int seb, int frame, int x, int y, int part, int endX)
        {
                DrawTiles(g, res, seb, frame, part, x, y, endX);
        }

        /// <summary>A frame of seb (or its part) tiled over width pixels from x.</summary>
        public void DrawLong(Graphics g, ResourceManager res, int seb, int frame, int part, int x, int y, int width)
        {
                DrawTiles(g, res, seb, frame, part, x, y, x + width);
        }

        private void DrawTiles(Graphics g, ResourceManager res, int seb, int frame, int part, int x, int y, int endX)
        {
                Seb s = res.seb[seb];
                int[] sprite = null;
                int tileW;
                int tileH;
                if (0 <= part)
                {
                        sprite = s.GetSprite(frame, part);
                        tileW = sprite[4];
                        tileH = sprite[5];
                }
                else
                {
                        int[] rect = s.GetBoundingRect();
                        tileW = rect[2];
                        tileH = rect[1] + rect[3];
                }
                if (tileW <= 0 || endX <= x)
                {
                        return;
                }
                g.ClipRect(x, y - 256, endX - x, tileH + 512, true);
                try
                {
                        for (int px = x; px < endX; px += tileW)
                        {
                                if (sprite == null)
                                {
                                        res.DrawSeb(g, px, y, seb, frame);
                                }
                                else if (0 <= sprite[1])
                                {
                                        g.DrawImage(res.img[sprite[1]], px, y + sprite[7], sprite[2], sprite[3], sprite[4], sprite[5]);
                                }
                        }
                }
                finally
                {
                        g.PopClip();
                }
        }

        /// <summary>
        /// Frame of seb scaled to sizeW x sizeH percent about the frame's centre at x,y; returns
        /// the drawn bounds {x, y, w, h}. With a null g only the bounds are worked out.
        /// </summary>
        public int[] DrawSeb(Graphics g, int x, int y, Seb seb, Image[] img, int frame, int sizeW, int sizeH)
        {
                int[][] parts = seb.GetSprites(frame);
                int minX = int.MaxValue;
                int minY = int.MaxValue;
                int maxX = int.MinValue;
                int maxY = int.MinValue;
                foreach (int[] s in parts)
                {
                        if (s[1] < 0)
                        {
                                continue;
                        }
                        minX = Min(minX, s[6]);
                        minY = Min(minY, s[7]);
                        maxX = Max(maxX, s[6] + s[4]);
                        maxY = Max(maxY, s[7] + s[5]);
                }
                if (maxX < minX)
                {
                        return new int[] { x, y, 0, 0 };
                }
                int cx = x + (minX + maxX) / 2;
                int cy = y + (minY + maxY) / 2;
                int[] bounds = new int[4];
                bounds[2] = (maxX - minX) * sizeW / 100;
                bounds[3] = (maxY - minY) * sizeH / 100;
                bounds[0] = cx - bounds[2] / 2;
                bounds[1] = cy - bounds[3] / 2;
                if (g == null)
                {
                        return bounds;
                }
                foreach (int[] s in parts)
                {
                        if (s[1] < 0)
                        {
                                continue;
                        }
                        float dx = cx + (x + s[6] - cx) * sizeW / 100f;
                        float dy = cy + (y + s[7] - cy) * sizeH / 100f;
                        g.DrawScaledImage(img[s[1]], dx, dy, s[4] * sizeW / 100f, s[5] * sizeH / 100f, s[2], s[3], s[4], s[5]);
                }
                return bounds;
        }

        //===============================================================
        // Digit images
        //===============================================================

        /// <summary>
        /// Frame of a digit seb for c: digits 0..9, 10 for ':' '/' '-' (the separator), 11 for ',',
        /// 12 for the currency sign, 13 for '+'; -1 for characters it has no frame for.
        /// </summary>
        private static int NumFrame(char c)
        {
                if ('0' <= c && c <= '9')
                {
                        return c - '0';
                }
                switch (c)
                {
                case ':':
                case '/':
                case '-':
                        return 10;
                case ',':
                        return 11;
                case '\\':
                        return 12;
                case '+':
                        return 13;
                }
                return -1;
        }

        /// <summary>
        /// Draws text with digit images of resCom_ seb, padding pixels between characters.
        /// anchor 2 centres on x, 4 ends at x, otherwise it starts at x.
        /// </summary>
        private static void DrawNumText(Graphics g, int seb, string text, int x, int y, int padding, int anchor)
        {
                DrawNumAnime(g, text, seb, x, y, padding, anchor, new int[0], 0, true, 0);
        }

        public void DrawNumImage(Graphics g, int seb, long value, int x, int y)
        {
                DrawNumText(g, seb, "" + value, x, y, 0, 0);
        }

        public void DrawNumImage(Graphics g, int seb, long value, int x, int y, int padding, int anchor)
        {
                DrawNumText(g, seb, "" + value, x, y, padding, anchor);
        }

        public void DrawNumImage(Graphics g, int seb, string value, int x, int y, int padding, int anchor)
        {
                DrawNumText(g, seb, value, x, y, padding, anchor);
        }


        /// <summary>value between a prefix and a suffix, e.g. ":" 12 "" as ":12".</summary>
        public void DrawNumImage(Graphics g, int seb, string prefix, int value, string suffix, int x, int y, int padding, int anchor)
        {
                DrawNumText(g, seb, prefix + value + suffix, x, y, padding, anchor);
        }

        /// <summary>
        /// Digits that jump one after another: digit i starts delay*i frames after the first and
        /// is lifted by table[t] at its frame t. With showWaiting the digits not yet jumping are
        /// drawn in place, otherwise they appear as their jump starts.
        /// </summary>
        public static void DrawNumAnime(Graphics g, string text, int seb, int x, int y, int padding, int anchor, int[] table, int frame, bool showWaiting, int delay)
        {
                ResourceManager res = apdat_.resCom_;
                int cellWidth = res.seb[seb].GetSprite(0, 0)[4];
                int len = StringEx.Length(text);
                int w = len * (cellWidth + padding) - padding;
                if ((anchor & 2) != 0)
                {
                        x -= w / 2;
                }
                else if ((anchor & 4) != 0)
                {
                        x -= w;
                }
                for (int i = 0; i < len; i++)
                {
                        int t = frame - i * delay;
                        int lift = 0;
                        if (0 <= t && t < table.Length)
                        {
                                lift = table[t];
                        }
                        int digit = NumFrame(StringEx.CharAt(text, i));
                        if (0 <= digit && (showWaiting || 0 <= t))
                        {
                                res.DrawSeb(g, x, y - lift, seb, digit);
                        }
                        x += cellWidth + padding;
                }
        }

        /// <summary>A research's icon with its level num in the lower right corner.</summary>
        public void DrawNumResearchIcon(Graphics g, Research research, int x, int y, int num)
        {
                research.DrawIcon(g, x, y);
                DrawNumText(g, SEB_NUM_RESEARCH, "" + num, x + 16, y + 8, 0, 4);
        }

        /// <summary>num slot stars in a row from x, 8 pixels apart.</summary>
        public void DrawNumStar(Graphics g, int num, int x, int y)
        {
                for (int i = 0; i < num; i++)
                {
                        resCom_.DrawSeb(g, x + i * 8, y, SEB_STAR, 0);
                }
        }
}
}
