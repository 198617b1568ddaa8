/*
 * Draws and steps several special screens of SubForm: a terms-agreement panel, a reward screen
 * with a staged animation, equipment result windows, a party roster strip and an event high-score
 * screen, along with static rectangle, gradation and window drawing helpers. The reward screen
 * works as a pair: ProBonusOldPurchase moves processStep_ from 0 to 3 using frame_ and frame2_,
 * and DrawBonusOldPurchase reads the same fields on every frame to decide what to show.
 * FillFullAlpha and DrawMoveWindow save the graphics origin, set it to 0,0, draw in game-area
 * coordinates and restore it in a finally block. DrawMoveWindow writes the window's top-left into
 * the shared array drawMoveWindowPos_ and returns that same array, and the equipment result
 * methods use it as their new origin. Run is a thread body that always clears th_ when it exits.
 */
using java.lang;
using System;
using java.util;
using kairo.unity.ui;
using main;

namespace form
{
    /// <summary>特殊イベント描画や複数カウンタを含むフォームです。</summary>
    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
        /// <summary>利用規約に同意する画面を描画します。</summary>
        private void DrawUserAgreement(kairo.unity.ui.Graphics g)
        {
            // Every coordinate in this method is relative to whatever origin
            // ext.util.Lib.SetCenterOrigin leaves on g.
            ext.util.Lib.SetCenterOrigin(g);

            int x = 12;
            int y = 88;
            int width = 216;
            int height = 88;

            // FillRect2 draws a one-pixel outline in the first color and fills the inside with the
            // second. The gradation below starts 2 pixels in, so the outline stays visible: with
            // these numbers it covers 212 by 84 pixels starting at (14, 90).
            FillRect2(g, x, y, width, height, Graphics.GetColorOfRGB(149, 149, 171), Graphics.GetColorOfRGB(204, 206, 241));
            // Because sx and sy are 0, no band is cropped at the top. The 84 rows are drawn in
            // 4-pixel bands, and the color moves from (1,125,255) toward (107,220,255).
            DrawGradation(g, x + 2, y + 2, 0, 0, width - 4, height - 4,
                1, 125, 255, 107, 220, 255);

            g.SetColor(Graphics.GetColorOfRGB(207, 245, 255));
            // With y = 88, this command sits at y 88 + 77 + 8 - 72 + 4 = 105. It is highlighted
            // when select_ is 0, and the second command is highlighted when select_ is 1.
            DrawCommand(g, "利用規約を読む(必読)", 120, y + 77 + 8 - 72 + 4, 2,
                select_ == 0, 20, select_ == 0, Drug(131072, 1), 5);
            g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
            // This y works out to 88 + 88 - 25 - 8 - 4 = 139, which places the second command 34
            // pixels below the first.
            DrawCommand(g, "規約に同意して進む", 120, y + height - 25 - 8 - 4, 2,
                select_ == 1, 20, select_ == 1, Drug(131073, 1), 5);
            // The frame is drawn at (154, 157), because 88 + 109 + 16 - 72 + 16 = 157. It reads
            // resFriend_, so this must run before FinishTerms sets that field to null.
            resFriend_.seb[RESFRIEND_SEB_OBJ01].DrawFrame(g, x + 142, y + 109 + 16 - 72 + 16, resFriend_.img, 0, -1);
        }
        /// <summary>謝礼を表示する画面を作成します。</summary>
        public static SubForm CreateBonusOldPurchase(int value)
        {
            // The object initializer assigns value1_ only after the constructor has run.
            // DrawBonusOldPurchase later turns it into text for both messages.
            return new SubForm(TYPE_BONUS_OLDPURCHASE){
                value1_ = value
            };
        }
        /// <summary>謝礼を表示する画面の初期化を行います。</summary>
        private void InitBonusOldPurchase()
        {
        }
        /// <summary>謝礼を表示する画面の更新を行います。</summary>
        private bool ProBonusOldPurchase()
        {
            if (processStep_ == 0 && frame_ == 0)
            {
                apdat_.PlaySe((int)AppData.Se.SE_REWARD);
            }
            // frame_ is first advanced modulo int.MaxValue, and the step-0 branch then advances it
            // again by the effect length. As a result, step 0 moves two frames per update.
            frame_ = (frame_+1)%int.MaxValue;
            // From step 1 onward, frame2_ grows once per update and is capped at
            // 75. It acts as the reveal height for the text, and it also tells
            // the code whether the first tap should finish the reveal or close the screen.
            if (1 <= processStep_)
            {
                frame2_ += 1;
                if (frame2_ > 75)
                {
                    frame2_ = 75;
                }
            }
            // Step 0 plays the reward effect. frame_ wraps to 0 when it reaches GetEffectMaxFrame,
            // and that wrap moves the screen to step 1. For example, with a 20-frame effect and
            // frame_ at 18, the update above makes 19, this line makes 20 % 20 = 0, and step 1
            // begins.
            if (processStep_ == 0)
            {
                if (frame_ == 0)
                {
                    apdat_.PlaySe((int)AppData.Se.SE_REWARD);
                }
                frame_ = (frame_ + 1) % apdat_.GetEffectMaxFrame((int)AppData.Effect.EFA_REWARD);
                if (frame_ == 0)
                {
                    frame_ = 0;
                    processStep_ = 1;
                }
            }
            else if (processStep_ == 1)
            {
                frame_ += 1;
                if (10 < frame_)
                {
                    frame_ = 0;
                    processStep_ = 2;
                }
            }
            else if (processStep_ == 2)
            {
                // Each update adds 1 + 409 = 410, so from 0 frame_ passes 4096 on the tenth update
                // (4100). In between, DrawBonusOldPurchase passes frame_ to Graph.Bezier as its
                // parameter.
                frame_ += 409;
                if (4096 < frame_)
                {
                    frame_ = 0;
                    processStep_ = 3;
                }
            }
            else if (processStep_ == 3)
            {
                if (canvas_.CheckKeyPulse(1048576))
                {
                    if (frame2_ < 75)
                    {
                        // 高速化
                        frame2_ = 75;
                    }
                    else
                    {
                        // 終了
                        Pop();
                    }
                }
            }
            // The method returns true on every path, including the update that calls Pop.
            return true;
        }
        /// <summary>謝礼を表示する画面を描画します</summary>
        private void DrawBonusOldPurchase(kairo.unity.ui.Graphics g)
        {
            // string.Empty + value1_ turns the amount into text, and that text is given to
            // StringUtil.Replace together with MarketText entry 9.
            string txStr = kairo.unity.util.StringUtil.Replace(SubForm.MarketText.GetText(9), string.Empty + value1_);
            apdat_.DrawWindow(g, 214, 169, WINDOW_OFFSET_Y, txStr, true);
            apdat_.DrawBox(g, 6, 24, 202, 136);

            // 付与数ウインドウ
            int ox = 56;
            // ox moves the whole group 56 pixels to the right, so the item window sits at x 67.
            apdat_.resWindowItem_.DrawSeb(g, 11 + ox, 28, 0);

            // コイン
            int oy = 0;
            // The coin lands at x 54 + 56 + 2 - 20 = 92.
            apdat_.resCom_.DrawSeb(g, 54 + ox + 2 - 20, 47 + oy, 12);

            // エフェクト
            if (processStep_ == 0)
            {
                // The effect is drawn only in step 0, and there ProBonusOldPurchase keeps frame_
                // below the effect's frame count. Its x is 27 + 56 + 20 = 103.
                apdat_.DrawEffect(g, 27 + ox + 20, 52, (int)AppData.Effect.EFA_REWARD, frame_);
            }

            // pose stays 0 until step 3. From then on frame_ modulo the frame count of seb[42]
            // loops the animation, and 42 is the same index passed to player_.Draw.
            int pose = 0;
            if (processStep_ == 3)
            {
                pose = frame_%apdat_.resBody_.seb[42].GetMaxFrame();
            }
            apdat_.player_.Draw(g, 49 + ox, 89, 42, pose);
            g.SetColor(main.AppData.COLOR_FONT_BLUE);
            if (1 <= processStep_)
            {
                // frame2_ keeps rising to 75 after the clip stops at 50. So for 25 updates the
                // text is fully visible while the close prompt further down is still hidden.
                int val = frame2_;
                if (val > 50)
                    val = 50;
                // The clip height grows with frame2_, up to 50, so the message
                // rolls open from the top.
                g.SetClip(10, 110, 194, val);
                string str = kairo.unity.util.StringUtil.Replace(SubForm.MarketText.GetText(2), string.Empty + value1_);
                kairo.unity.ui.TextLayout.Draw(g, str, 18, 110, 194, 45, main.AppData.COLOR_FONT_BLACK, 4, 2);
                // The clip is cleared here so the drawing that follows is not limited to the text
                // strip.
                g.ClearClip();
            }
            if (2 <= processStep_)
            {
                oy = 0;
                if (processStep_ == 2)
                {
                    int[] result = new int[2];
                    kairo.unity.graph.Graph.Bezier(0, 0, 0, -5, 0, 0, frame_, result);
                    oy = result[1];
                }
            }
            if (processStep_ == 3)
            {
                // The prompt appears only after the reveal is complete (frame2_ at 75).
                // (frame_/8)%2 then shows it for 8 updates and hides it for the next 8.
                if (frame2_ >= 75 && (frame_/8)%2 == 0)
                {
                    apdat_.resCom_.DrawSeb(g, 195f, 154f, 19, 3);
                }
                DrawOldPurchase(g, 107, 172);
            }
            // タッチ座標の登録
            surface.GameView.AddTouch(4);
        }
        /// <summary>旧課金の文言を表示します。</summary>
        private void DrawOldPurchase(kairo.unity.ui.Graphics g, int x, int y)
        {
            apdat_.resWindowItem_.DrawSeb(g, x, y, 24);
            g.SetColor(255,255,255);
            g.PushFont(9);
            g.DrawString(SubForm.MarketText.GetText(3), x, y + 4-1, 2);
            g.DrawString(SubForm.MarketText.GetText(4), x, y + 4-1 + 9, 2);
            g.PopFont();
        }
        /// <summary>矩形の枠線を描画します。</summary>
        /// <param name="g">描画所属のグラフィックスクラス</param>
        /// <param name="x">起点座標のX値</param>
        /// <param name="y">起点座標のY値</param>
        /// <param name="width">幅</param>
        /// <param name="height">高さ</param>
        /// <param name="color">色</param>
        public static void DrawRect(kairo.unity.ui.Graphics g, int x, int y, int width, int height, int color)
        {
            // This sets the color on g, and that color stays in effect for any drawing the caller
            // does next.
            g.SetColor(color);
            g.DrawRect(x, y, width, height);
        }
        /// <summary>矩形を塗りつぶします。</summary>
        /// <param name="g">描画所属のグラフィックスクラス</param>
        /// <param name="x">起点座標のX値</param>
        /// <param name="y">起点座標のY値</param>
        /// <param name="width">幅</param>
        /// <param name="height">高さ</param>
        /// <param name="color">色</param>
        public static void FillRect(kairo.unity.ui.Graphics g, int x, int y, int width, int height, int color)
        {
            // Like DrawRect, this leaves color set on g after it returns.
            g.SetColor(color);
            g.FillRect(x, y, width, height);
        }
        /// <summary>枠線付きの塗りつぶし矩形を描画します。</summary>
        /// <param name="g">描画所属のグラフィックスクラス</param>
        /// <param name="x">起点X値</param>
        /// <param name="y">起点Y値</param>
        /// <param name="width">幅</param>
        /// <param name="height">高さ</param>
        /// <param name="color1">枠線の色</param>
        /// <param name="color2">塗りつぶしの色</param>
        public static void FillRect2(kairo.unity.ui.Graphics g, int x, int y, int width, int height, int color1, int color2)
        {
            // The outline is given width-1 and height-1, while the fill starts one pixel in and is
            // two pixels narrower and shorter. For width 216, the fill covers 214 pixels starting
            // at x+1.
            DrawRect(g, x, y, width-1, height-1, color1);
            FillRect(g, x+1, y+1, width-2, height-2, color2);
        }
        /// <summary>グラデーション付きの矩形を描画します。</summary>
        /// <param name="g">描画所属のグラフィックスクラス</param>
        /// <param name="dx">描画開始X値</param>
        /// <param name="dy">描画開始Y値</param>
        /// <param name="sx">描画矩形を切り取るX値</param>
        /// <param name="sy">描画矩形を切り取るY値</param>
        /// <param name="w">描画矩形の実サイズのW値</param>
        /// <param name="h">描画矩形の実サイズのH値</param>
        /// <param name="sr">グラデーションの赤値</param>
        /// <param name="sg">グラデーションの緑値</param>
        /// <param name="sb">グラデーションの青値</param>
        /// <param name="dr">グラデーションの最終値、赤</param>
        /// <param name="dg">グラデーションの最終値、緑</param>
        /// <param name="db">グラデーションの最終値、青</param>
        public static void DrawGradation(kairo.unity.ui.Graphics g, int dx, int dy, int sx, int sy, int w, int h,
            int sr, int sg, int sb, int dr, int dg, int db)
        {
            // With zero or negative size nothing is drawn, and the band loop below never runs.
            if (w <= 0
                || h <= 0)
            {// サイズがおかしい = 何もする必要なし
                return;
            }
            int xx = dx;
            int yy = dy;
            int ey = dy + h;
            // Each channel's step is the color difference divided by the number of 4-pixel bands,
            // h/4+1. For the terms panel, h = 84 gives 22 bands, so red rises about 4.82 and green
            // about 4.32 per band.
            double dii = ((double)dr - (double)sr) / (double)(h / 4 + 1);
            double djj = ((double)dg - (double)sg) / (double)(h / 4 + 1);
            double dmm = ((double)db - (double)sb) / (double)(h / 4 + 1);
            // The start color is moved forward by sy/4 bands (integer division), so drawing a
            // cropped part continues the gradient from where the full one would be at row sy.
            double dnn = (double)sr + (sy / 4 * dii);
            double doo = (double)sg + (sy / 4 * djj);
            double dpp = (double)sb + (sy / 4 * dmm);
            while (yy < ey)
            {
                // Each channel is clamped to 0..255 before use, and the clamped value is written
                // back, so later bands keep stepping from the clamped value.
                dnn = dnn > 255.0 ? 255.0 : dnn;
                dnn = dnn < 0.0 ? 0.0 : dnn;
                doo = doo > 255.0 ? 255.0 : doo;
                doo = doo < 0.0 ? 0.0 : doo;
                dpp = dpp > 255.0 ? 255.0 : dpp;
                dpp = dpp < 0.0 ? 0.0 : dpp;
                g.SetColor(Graphics.GetColorOfRGB((int)dnn, (int)doo, (int)dpp));

                int hh = 0;

                // A cropped start with sy%4 not 0 makes the first band sy%4 rows tall, and the
                // last band takes only the rows that remain. For example, sy = 6 and h = 10 give
                // bands of 2, 4 and 4 rows, and sy = 0 with h = 10 gives 4, 4 and 2.
                if (yy == dy
                    && (sy%4) != 0)
                {// 最初の描画＋描画開始Y座標が切り取られて描画されている
                    hh = (sy%4);
                }
                else if (yy+4 > ey)
                {// 最後の描画
                    hh = (ey-yy);
                }
                else
                {
                    hh = 4;
                }
                g.FillRect(xx, yy, w, hh);
                yy += hh;
                dnn += dii;
                doo += djj;
                dpp += dmm;
            }
        }
        /// <summary>利用規約画面の終了処理を行います。</summary>
        private void FinishTerms()
        {
            // The null check lets this run again after resFriend_ is already released, and
            // clearing the field stops a second Dispose on the same object.
            if (resFriend_ != null)
            {
                resFriend_.Dispose();
            }
            resFriend_ = null;
        }
        /// <summary>全画面黒フェードを行います。</summary>
        /// <param name="g">\reftypename{kairo.unity.ui.Graphics}</param>
        internal static void FillFullAlpha(kairo.unity.ui.Graphics g)
        {
            // The origin is set to 0,0 so the fill covers the whole game area whatever origin the
            // caller had set. The finally block restores that origin even if the fill throws.
            surface.GameView view = surface.GameView.GetInstance();
            int originalX = g.GetOriginX();
            int originalY = g.GetOriginY();
            g.SetOrigin(0, 0);
            try
            {
                ext.util.Lib.FillAlpha(g, ext.util.Lib.GetColorOfRGB(0, 0, 0), 0, 0, view.GetGameWidth(),
                    view.GetGameHeight());
            }
            finally
            {
                g.SetOrigin(originalX, originalY);
            }
        }
        /// <summary>文字列の左右に矢印を出現させます。</summary>
        /// <param name="g">描画に使うグラフィックス</param>
        /// <param name="x">左の矢印描画左端X座標</param>
        /// <param name="y">上側の矢印描画上端Y座標</param>
        /// <param name="w">左の矢印描画右端X座標</param>
        public void DrawLRArrow(kairo.unity.ui.Graphics g, int x, int y, int w)
        {
            // This overload always registers the arrows as touch targets.
            this.DrawLRArrow(g, x, y, w, true);
        }
        /// <summary>文字列の左右に矢印を出現させます。</summary>
        /// <param name="g">描画に使うグラフィックス</param>
        /// <param name="x">左の矢印描画左端X座標</param>
        /// <param name="y">上側の矢印描画上端Y座標</param>
        /// <param name="w">左の矢印描画右端X座標</param>
        /// <param name="addTouch">タッチ処理に登録するかどうか</param>
        public void DrawLRArrow(kairo.unity.ui.Graphics g, int x, int y, int w, bool addTouch)
        {
            if (addTouch)
            {
                // (draw_/12)%3 cycles through 0, 1 and 2, changing once every 12 counts of draw_.
                // The left arrow moves left and the right arrow moves right, so the pair sways.
                // Frames 0 and 1 of seb[27] are registered with the values 16 and 18.
                surface.GameView.AddTouch(
                    g, 18, x - (draw_/12)%3, y,
                    apdat_.resCom_.seb[27], 0, 16
                );
                surface.GameView.AddTouch(
                    g, 18, x + (draw_/12)%3+w - 2, y,
                    apdat_.resCom_.seb[27], 1, 18
                );
            }
            else
            {
                // Without touch registration the same sprites are only drawn. Here the right arrow
                // sits at x + w plus the sway offset.
                apdat_.resCom_.DrawSeb(
                    g, x - (draw_/12)%3, y, 27, 0
                );
                apdat_.resCom_.DrawSeb(
                    g, x + w + (draw_/12)%3, y, 27, 1
                );
            }
        }

        /// <summary>フォーム各実行処理のスレッドが実行するメソッドです。</summary>
        public void Run()
        {
            try
            {
                // The gold shop rebuilds its market list. A market-list check type does no work
                // here, and the total ranking is fetched only when processStep_ is 1.
                if (type_ == TYPE_GOLD_SHOP)
                {
                    RefreshMarketList(true);
                }
                else if (type_ != TYPE_CHECK_MARKET_LIST)
                {
                    if (type_ == TYPE_TOTAL_RANK && processStep_ == 1)
                    {
                        ranks_ = cfg.MyConfig.GetRanking(rankMode_);
                    }
                }
            }
            finally {
                // th_ is set to null on every exit, including when the work above throws.
                th_ = null;
            }
        }
        /// <summary>フェードイン/アウトで使う处理を行います。</summary>
        /// <param name="g">描画に使うグラフィックスクラス</param>
        /// <param name="var_in">イン（入るように消えていく）かアウト（出るように消えていく）</param>
        /// <param name="frame">現在のフレーム数</param>
        private void FadeEffect(kairo.unity.ui.Graphics g, bool var_in, int frame)
        {
            // Graph.Easing gets 0 and 255, in one order for fade-in and the reverse for fade-out,
            // together with 10 and the current frame. Its result is used as the alpha of a
            // full-screen black fill.
            int a = 0;
            if (var_in)
            {
                a = kairo.unity.graph.Graph.Easing(0, 255, 10, frame, 0);
            }
            else
            {
                a = kairo.unity.graph.Graph.Easing(255, 0, 10, frame, 0);
            }
            // When alpha is 0 nothing is drawn. Otherwise render mode 1 blends with a and 255-a,
            // and the plain SetRenderMode() call afterward resets the mode so later drawing is not
            // blended.
            if (a != 0)
            {
                g.SetRenderMode(1, a, 255 - a);
                g.SetColor(0, 0, 0);
                g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
                g.SetRenderMode();
            }
        }
        /// <summary>パーティーエネミーを描画します。</summary>
        /// <param name="g">使用するグラフィックス</param>
        /// <param name="x">中央揃えのX座標</param>
        /// <param name="y">上側のY座標</param>
        /// <param name="search">探すタイプ？</param>
        public static void DrawBattleMembar(kairo.unity.ui.Graphics g, int x, int y, int anchor, bool search)
        {
            // indexOfEnemies maps each force slot to that member's index in enemyBox_. Slots with
            // no member stay -1, and if two enemies share a force ID the later one wins.
            main.AppData appData = main.AppData.GetInstance();
            int size = appData.player_.GetForceMax();
            int[] indexOfEnemies = new int[size];
            for (int i=0;i<indexOfEnemies.Length;i++)
            {
                indexOfEnemies[i] = -1;
            }
            Vector enemies = appData.player_.enemyBox_;
            for (int i = 0; i < enemies.Size(); i++)
            {
                data.Enemy e = (data.Enemy)enemies.ElementAt (i);
                int index = e.GetForceID();
                if (index == -1)
                {
                    continue;
                }
                if (index < indexOfEnemies.Length)
                {
                    indexOfEnemies[index] = i;
                }
                else
                {
                    // An enemy whose force ID is beyond the slot count gets RemoveForce, so
                    // drawing this strip can change player data.
                    e.RemoveForce();
                }
            }
            // Slot width is 156 divided by the slot count, with a minimum of 19. For example, 3
            // slots give 52, 5 give 31 and 9 give 17, which is raised to 19. w adds 2 pixels, plus
            // 3 more for the gap when there are more than 3 slots.
            int BW = 156;
            int EW = BW/size;
            if (EW < 19)
            {
                EW = 19;
            }
            int w = EW*size + 2;
            int h = 33;
            if (3 < size)
            {
                w += 3;
            }
            // Anchor bit 2 moves the start left by half the width and bit 4 by the full width. Bit
            // 4 is checked second, so it wins when both bits are set.
            int startX = 0;
            if ((anchor & 2) != 0)
            {
                startX = w/2;
            }
            if ((anchor & 4) != 0)
            {
                startX = w;
            }
            int sx = x-startX;

            // In search mode a backdrop 1 pixel larger on each side is drawn first, and it reaches
            // 11 pixels below the strip's 33-pixel height.
            if (search)
            {
                g.SetColor(158, 191, 221);
                g.FillRect(x - 1, y - 1, w + 2, h + 11);
            }
            bool ko = main.AppData.IsKO();
            int dx = 0;
            // The header icons sit one pixel higher when IsKO is true and one pixel lower
            // otherwise.
            int dy = y + (ko ? -1 : 1);
            // With more than 3 slots, the strip splits into a block of size-3 extra slots and a
            // block of 3. Each block has its own color and a header icon centered 8 pixels left of
            // its midpoint. When IsKO is true, a 17x10 patch goes behind each icon, and in search
            // mode a 19x2 strip in the backdrop color goes above it.
            if (3 < size)
            {
                g.SetColor(255, 211, 171);
                g.FillRect(sx, y, (size - 3) * EW + 2, h);
                dx = sx+((size-3) * EW + 2)/2 - 8;
                if (ko)
                {
                    if (search)
                    {
                        g.SetColor(158, 191, 221);
                        g.FillRect(dx-2, dy-2, 19, 2);
                    }
                    g.SetColor(255, 211, 171);
                    g.FillRect(dx - 1, dy-1, 17, 10);
                }
                appData.resWindowItem_.DrawSeb(g, dx, dy, 3, 1);
                // sx skips past the extra-slot block plus one pixel, the gap also added to w.
                sx += ((size - 3) * EW + 2) + 1;

                g.SetColor(196, 214, 245);
                g.FillRect(sx, y, EW * 3 + 2, h);
                g.SetColor(208, 233, 247);
                g.FillRect(sx + 1, y, EW * 3 + 2 - 2, h);
                dx = sx + (EW*3 +2)/2-8;
                if (ko)
                {
                    if (search)
                    {
                        g.SetColor(158, 191, 221);
                        g.FillRect(dx - 2, dy - 2, 19, 2);
                    }
                    g.SetColor(208, 233, 247);
                    g.FillRect(dx - 1, dy - 1, 17, 10);
                }
                appData.resWindowItem_.DrawSeb(g, dx, dy, 3, 0);
            }
            else
            {
                g.SetColor(208, 233, 247);
                g.FillRect(sx, y, w, h);
                dx = sx+w/2-8;
                if (ko)
                {
                    if (search)
                    {
                        g.SetColor(158, 191, 221);
                        g.FillRect(dx - 2, dy - 2, 19, 2);
                    }
                    g.SetColor(208, 233, 247);
                    g.FillRect(dx - 1, dy - 1, 17, 10);
                }
                appData.resWindowItem_.DrawSeb(g, dx, dy, 3, 0);
            }

            sx = x-startX + 2;
            // Slots run from the highest index to 0, so the last slot is leftmost. Slots above 2
            // get a grey cell and slots 0 to 2 a white one. After slot 3, 3 extra pixels are added
            // to match the gap, so 5 slots come out as 4, 3, gap, 2, 1, 0.
            for (int i = indexOfEnemies.Length - 1; 0 <= i; --i)
            {
                if (2 < i)
                {
                    g.SetColor(180, 180, 180);
                }
                else
                {
                    g.SetColor(255, 255, 255);
                }
                g.FillRect(sx, y + 6, EW - 2, h - 7);
                // The cell is clipped so the enemy sprite cannot spill into its neighbors. The
                // sprite is lowered by its height difference from GetSizeHeight(0, false), and by
                // 10 more pixels when the enemy is dead.
                g.SetClip(sx, y + 6, EW - 2, h - 7);
                if (indexOfEnemies[i] != -1)
                {
                    data.Enemy e = (data.Enemy)enemies.ElementAt(indexOfEnemies[i]);
                    e.Draw(g, sx + EW/2, y + 24 + 6 + 
                        (e.GetSizeHeight(false) - data.Enemy.GetSizeHeight(0, false)) 
                        + (e.IsDead() ? 10 : 0), 0, 2, 0);
                }
                g.ClearClip();
                sx += EW;
                if (i == 3)
                    sx += 3;
            }
            // Balloons for dead members get their own pass, so they are drawn after every cell
            // without a clip and sit on top. The column stepping is the same as in the first pass.
            sx = x-startX + 2;
            for (int i = indexOfEnemies.Length - 1; 0 <= i; --i)
            {
                if (indexOfEnemies[i] != -1)
                {
                    data.Enemy e = (data.Enemy)enemies.ElementAt(indexOfEnemies[i]);
                    if (e.IsDead())
                    {
                        appData.DrawBalloon(g, 0, sx + EW / 2, y + 24 - 10 + 4 + 6);
                    }
                }
                sx += EW;
                if (i == 3)
                    sx += 3;
            }
            // The third pass starts 2 pixels further left than the cell passes and draws levels
            // and HP bars. Empty slots get two copies of frame 10 of sprite 57 instead.
            sx = x - startX;
            appData.resCom_.DrawSeb(g, sx, y + h, 57, 12);
            for (int i = indexOfEnemies.Length - 1; 0 <= i; --i)
            {
                if (indexOfEnemies[i] != -1)
                {
                    data.Enemy e = (data.Enemy)enemies.ElementAt(indexOfEnemies[i]);
                    appData.DrawNumImage(g, 57, e.Lv_, sx + EW, y+h, 0, 4);
                    int rate = AppData.GetRatio(e.battleHP_, e.GetParam(0));
                    // The bar is 64% of the slot width, and its fill is (barS-2)*rate/100. With EW
                    // = 52, barS is 33 and the fill runs 0 to 31 pixels. A 1% rate rounds to 0 and
                    // is raised to 1 while battleHP_ is above 0.
                    int barS = EW * 64 / 100;
                    int barX = sx + EW/2 - barS/2;
                    g.SetColor(134,114,79);
                    g.DrawRect(barX, y + 39, barS-1, 3);
                    g.SetColor(72, 59, 37);
                    g.FillRect(barX+1, y + 39+1, barS-2, 2);
                    int barE = (barS-2)*rate/100;
                    if (barE <= 0 && 0 < e.battleHP_)
                    {// 1メモリは表示
                        barE = 1;
                    }
                    if (0 < barE)
                    {
                        g.SetColor(13, 248, 138);
                        g.FillRect(barX+1, y + 39+1, barE, 2);
                    }
                }
                else
                {
                    appData.resCom_.DrawSeb(g, sx + EW-11, y + h, 57, 10);
                    appData.resCom_.DrawSeb(g, sx + EW-6, y + h, 57, 10);
                }
                sx += EW;
                if (i == 3)
                    sx += 3;
            }
            // あなた表示
            if (appData.player_.state_ == 2)
            {
                int wH = EW * 3 + 2;
                sx = x-startX + ((size-3) * EW + 2 + 1) + wH/2;
                appData.resWindowItem_.DrawSeb(g, sx-24 + 1, y - 9, 20);
            }
        }

        /// <summary>グラデーションで矩形を塗りつぶします。</summary>
        /// <param name="g">使用するグラフィックス</param>
        /// <param name="startColor">開始色</param>
        /// <param name="endColor">終了色</param>
        /// <param name="step">塗りつぶす段の高さ</param>
        public static void FillRect(kairo.unity.ui.Graphics g, int x, int y, int w, int h, int[] startColor, int[] endColor, int step)
        {
            // Nothing is drawn for a non-positive size or a null color array. Each color array
            // needs at least three entries, read as red, green and blue.
            if (w <= 0
                || h <= 0)
            {
                return;
            }
            if (startColor == null
                || endColor == null)
            {
                return;
            }
            // A step of zero or less is treated as 1, so the loop always moves forward.
            if (step <= 0)
            {
                step = 1;
            }
            int r=0, gg=0, b=0;
            for (int hh = 0 ;hh < h;hh += step)
            {
                // The color at row hh is start + difference * (hh*100/h) / 100, all in integer
                // math. For h = 10 and step 4, rows 0, 4 and 8 get 0%, 40% and 80% of the
                // difference.
                int size = (hh)*100/h;
                r = startColor[0] + (endColor[0]-startColor[0])*size/100;
                gg = startColor[1] + (endColor[1]-startColor[1])*size/100;
                b = startColor[2] + (endColor[2]-startColor[2])*size/100;
                g.SetColor(r, gg, b);
                g.FillRect(x, y+hh, w, step);
            }
            // When h is not a multiple of step, the last h%step rows are painted again with the
            // final band color.
            if (h%step != 0)
            {
                g.SetColor(r, gg, b);
                g.FillRect(x, y+h-(h%step), w, (h%step));
            }
        }
        /// <summary>装備枠を表示します。</summary>
        public static void DrawEquipSlot(kairo.unity.ui.Graphics g, data.Enemy e, int x, int y)
        {
            // -1 matches no equipment index, so every piece of equipment is shown.
            DrawEquipSlot(g, e, x, y, -1);
        }
        /// <summary>指定した位置の装備を除いて装備枠を表示します。</summary>
        private static void DrawEquipSlot(kairo.unity.ui.Graphics g, data.Enemy e, int x, int y, int changeIndex)
        {
            main.AppData appData = main.AppData.GetInstance();

            int sx = 0;
            Vector equips = e.GetEquip();
            // Each piece except changeIndex adds one 20-pixel slot per GetSlotNum, using frame 2
            // when type_ is 0 and frame 1 otherwise. sx carries over into the empty-slot loop, so
            // every slot ends up on one row.
            for (int i = 0; i < equips.Size(); ++i)
            {
                if (i == changeIndex)
                    continue;
                data.Equip equip = e.GetEquip(i);
                for (int j = 0; j < equip.GetSlotNum(); ++j)
                {
                    appData.resWindowItem_.DrawSeb(g, x + sx, y, 1, equip.type_ == 0 ? 2 : 1);
                    sx += 20;
                }
            }
            // The number of empty slots comes from GetEquipEmptySlot with the same changeIndex,
            // and those slots are drawn with frame 0.
            for (int j = 0; j < e.GetEquipEmptySlot(changeIndex); ++j)
            {
                appData.resWindowItem_.DrawSeb(g, x + sx, y, 1, 0);
                sx += 20;
            }
        }

        /// <summary>ウインドウを描画します。</summary>
        /// <param name="g">描画所属のグラフィックスクラス</param>
        /// <param name="title">タイトル</param>
        /// <param name="ofY">Y方向のずれ</param>
        /// <param name="width">W値</param>
        /// <param name="height">H値</param>
        /// <param name="alpha">透過処理を行うかどうか</param>
        public static int[] DrawMoveWindow(kairo.unity.ui.Graphics g, string title, int ofY, int width, int height, bool alpha)
        {
            // frame 1 with maxFrame 1 shows the window at full width at once.
            return DrawMoveWindow(g, title, ofY, width, height, 1, 1, alpha);
        }
        /// <summary>移動を行う枠を描画します。</summary>
        /// <param name="g">描画所属のグラフィックスクラス</param>
        /// <param name="title">タイトル</param>
        /// <param name="ofY">Y方向のずれ</param>
        /// <param name="width">W値</param>
        /// <param name="height">H値</param>
        /// <param name="frame">フレーム数</param>
        /// <param name="alpha">透過処理を行うかどうか</param>
        public static int[] DrawMoveWindow(kairo.unity.ui.Graphics g, string title, int ofY, int width, int height, int frame, int maxFrame, bool alpha)
        {
            int originalX = g.GetOriginX();
            int originalY = g.GetOriginY();
            try
            {
                g.SetOrigin(0, 0);
                // frame is capped at maxFrame, and the width eases from 0 toward its full value.
                // The window is centered in the game area and moved by ofY.
                if (maxFrame <= frame)
                {
                    frame = maxFrame;
                }
                width = kairo.unity.graph.Graph.Easing(0, width, maxFrame, frame, 80);
                surface.GameView view = surface.GameView.GetInstance();
                int x = view.GetGameWidth()/2 - width/2;
                int y = view.GetGameHeight()/2 - height/2 + ofY;
                // The position is stored before any early return, so callers get the window's
                // top-left even when nothing is drawn. A return inside try still runs the finally
                // block, so the origin is always restored.
                drawMoveWindowPos_[0] = x;
                drawMoveWindowPos_[1] = y;
                if (width <= 0)
                {
                    return drawMoveWindowPos_;
                }
                // The translucent mode is used only when alpha is requested and CheckQuality
                // passes. The same condition resets the mode after the fill.
                if (alpha && main.AppData.GetInstance().CheckQuality())
                {
                    g.SetRenderMode(1, 128, 127);
                }
                // Two outlines and a fill are drawn, each one pixel further in than the one
                // before.
                g.SetColor(57, 68, 170);
                g.DrawRect(x, y, width-1, height-1);
                g.SetColor(145, 211, 255);
                g.DrawRect(x+1, y+1, width-2 -1, height-2 -1);
                g.SetColor(141,151,237);
                g.FillRect(x+2, y+2, width-4, height-4);
                if (alpha && main.AppData.GetInstance().CheckQuality())
                {
                    g.SetRenderMode();
                }
                // The title tab eases toward the title's text width plus 42. It is 23 pixels high,
                // centered horizontally and starts 8 pixels above the window. Its text appears
                // only once frame has reached maxFrame.
                int width_t = kairo.unity.graph.Graph.Easing(0, g.GetFont(null).StringWidth(title) + 18 + 24, maxFrame, frame, 80);
                int height_t = 23;
                int x_t = view.GetGameWidth()/2 - width_t/2;
                int y_t = y-8;
                if (width_t <= 0)
                {
                    return drawMoveWindowPos_;
                }
                g.SetColor(39, 46, 119);
                g.DrawRect(x_t, y_t, width_t - 1, height_t - 1);
                g.SetColor(99, 161, 255);
                g.DrawRect(x_t + 1, y_t + 1, width_t - 2 - 1, height_t - 2 - 1);
                g.SetColor(85, 92, 188);
                g.FillRect(x_t + 2, y_t + 2, width_t - 4, height_t - 4);
                if (maxFrame <= frame)
                {
                    g.SetColor(255,255,255);
                    g.DrawString(title, x_t + width_t / 2, y_t + 6, 2);
                }
            }
            finally
            {
                g.SetOrigin(originalX, originalY);
            }
            return drawMoveWindowPos_;
        }
        /// <summary>木目調の枠を描画します。</summary>
        /// <param name="g">描画所属のグラフィックスクラス</param>
        /// <param name="x">起点X値</param>
        /// <param name="y">起点Y値</param>
        /// <param name="w">幅</param>
        /// <param name="h">高さ</param>
        public static void DrawExBox(kairo.unity.ui.Graphics g, int x, int y, int w, int h)
        {
            // 全体
            g.SetColor(181, 126, 34);
            // Two outlines are drawn one pixel apart, and then the inner h-4 rows are filled in
            // 2-pixel stripes.
            g.DrawRect(x, y, w-1, h-1);
            g.SetColor(231, 186, 95);
            g.DrawRect(x+1, y+1, w-2-1, h-2-1);
            for (int i = 0;i < (h-4);i+=2)
            {
                int r = 0, gg = 0, b = 0;

                // x0 is one sixth of the inner height. Rows up to x0 ease from (255,214,143)
                // toward (255,242,193), rows up to x0*4 stay flat, and the rest ease toward
                // (253,201,133) over x0*5. For h = 64, x0 is 10, so stripes 0 to 10 ease, 12 to 38
                // are flat and 40 to 58 ease again.
                int x0 = (h-4)/6;
                if (i <= x0)
                {
                    r = kairo.unity.graph.Graph.Easing(255, 255, x0, i, 50);
                    gg = kairo.unity.graph.Graph.Easing(214, 242, x0, i, 50);
                    b = kairo.unity.graph.Graph.Easing(143, 193, x0, i, 50);
                }
                else if (x0 < i
                    && i < x0*4)
                {
                    r = 255;
                    gg = 242;
                    b = 193;
                }
                else
                {
                    r = kairo.unity.graph.Graph.Easing(255, 253, x0 * 5, i - x0*4, 50);
                    gg = kairo.unity.graph.Graph.Easing(242, 201, x0 * 5, i - x0*4, 50);
                    b = kairo.unity.graph.Graph.Easing(193, 133, x0 * 5, i - x0*4, 50);
                }
                g.SetColor(r, gg, b);
                g.FillRect(x + 2, y + 2 + i, w - 4, 2);
            }
        }

        /// <summary>装備品のフレームと値の増減を表示します。</summary>
        private void DrawEquipResult(kairo.unity.ui.Graphics g, data.Equip e, data.Enemy enemy, int curFrame)
        {
            // The window opens over 5 frames. Its returned top-left then becomes the origin, so
            // the coordinates below are relative to the window.
            g.SetOrigin(0, 0);
            int[] i = DrawMoveWindow(g, enemy.name_, WINDOW_OFFSET_Y, 190, 109, curFrame, 5, false);
            g.SetOrigin(i[0], i[1]);
            // Contents appear only after the opening frames, and frame then counts from 0.
            if (5 < curFrame)
            {
                // エフェクト開始
                int frame = curFrame - 5;
                enemy.Draw(g, 18, 31, 0, 2, 0);
                g.SetColor(255, 255, 255);
                g.DrawString(kairo.unity.util.Language.LT("<0>を装備した", e.name_ ), 95, 17, 2);
                // Six stats are laid out in two columns 84 pixels apart, with rows 17 pixels
                // apart. The name uses the pIndexes entry and the value uses the matching eIndexes
                // entry, so name index 6 is paired with equipment value 5.
                int[] pIndexes = { 0, 1, 2, 3, 4, 6 };
                int[] eIndexes = { 0, 1, 2, 3, 4, 5 };
                for (int j = 0; j < pIndexes.Length; ++j)
                {
                    int x = j%2 * 84;
                    int y = j/2* 17;
                    g.SetColor(170, 197, 255);
                    g.DrawString(data.Enemy.GetParamName(pIndexes[j], false), 23 + x, 35 + y);
                    int val = e.GetParam(eIndexes[j]);
                    // A stat with no positive gain keeps its name but shows no value.
                    if (val <= 0)
                    {
                        continue;
                    }
                    // Each value slides up from (j+1)*10 pixels below to its place over 10 frames.
                    // The clip hides it until it enters the box, and later rows start further
                    // down, so they finish later.
                    g.SetClip(59 + x, 32 + y, 45, 20);
                    int yy = kairo.unity.graph.Graph.Easing((j + 1) * 10, 0, 10, frame, 80);
                    g.SetColor(255, 255, 255);
                    g.DrawString("+" + val, 65 + x, 35 + y + yy);
                    g.ClearClip();
                }
                // スキル
                if (e.skill_ != -1
                    && !enemy.CheckSkill(apdat_.skillList_[e.skill_]))
                {
                    g.SetClip(0, 82, 190, 24);
                    int yy = kairo.unity.graph.Graph.Easing(pIndexes.Length * 10, 0, 10, frame, 80);
                    g.SetColor(255, 255, 255);
                    string str = kairo.unity.util.Language.LT("<0>を覚えた", apdat_.skillList_[e.skill_].name_);
                    g.DrawString(str, 95, 86 + yy +2, 2);
                    g.ClearClip();
                }
                // This prompt uses the same blink pattern as the reward screen: shown for 8
                // frames, then hidden for 8.
                if ((frame/8) % 2 == 0)
                {
                    apdat_.resCom_.DrawSeb(g, 179, 100, 19, 3);
                }
                // タッチ座標の登録
                surface.GameView.AddTouch(4);
            }
        }
        /// <summary>装備品の強化を表示します。</summary>
        private void DrawEquipStrengthenResult(kairo.unity.ui.Graphics g, data.Equip e, int curFrame)
        {
            g.SetOrigin(0, 0);
            int[] i = DrawMoveWindow(g, e.name_ + " " + kairo.unity.util.Language.LT("強化結果"), WINDOW_OFFSET_Y, 190, 109, curFrame, 5, false);
            g.SetOrigin(i[0], i[1]);
            if (5 < curFrame)
            {
                // エフェクト開始
                int frame = curFrame - 5;
                int[] pIndexes = { 0, 1, 2, 3, 4, 6 };
                int[] eIndexes = { 0, 1, 2, 3, 4, 5 };
                for (int j = 0; j < pIndexes.Length; ++j)
                {
                    int x = j % 2 * 84;
                    int y = j / 2 * 17;
                    g.SetColor(170, 197, 255);
                    g.DrawString(data.Enemy.GetParamName(pIndexes[j], false), 23 + x, 35 + y);
                    // The value shown is the gain from the previous strengthen level: the current
                    // value minus the value at strengthen_ - 1.
                    int val = e.GetParam(eIndexes[j]) - e.GetParam(eIndexes[j], e.strengthen_ - 1);
                    if (val <= 0)
                    {
                        continue;
                    }
                    g.SetClip(59 + x, 32 + y, 45, 20);
                    int yy = kairo.unity.graph.Graph.Easing((j + 1) * 10, 0, 10, frame, 80);
                    g.SetColor(255, 255, 255);
                    g.DrawString("+" + val, 65 + x, 35 + y + yy);
                    g.ClearClip();
                }
                // The slot line appears only when the slot count differs from the count at the
                // previous level. beforeNum and afterNum are passed together as one tab-separated
                // string.
                int beforeNum = e.GetStrengthenNum(e.strengthen_ - 1);
                int afterNum = e.GetSlotNum();
                if (beforeNum != afterNum)
                {
                    g.SetClip(0, 82, 190, 24);
                    int yy = kairo.unity.graph.Graph.Easing(pIndexes.Length * 10, 0, 10, frame, 80);
                    g.SetColor(255, 255, 255);
                    g.DrawString(kairo.unity.util.Language.LT("消費ｽﾛｯﾄ数が <0>→<1> に強化!", beforeNum + "\t" + afterNum), 95, 86 + yy + 2, 2);
                    g.ClearClip();
                }
                if ((frame / 8) % 2 == 0)
                {
                    apdat_.resCom_.DrawSeb(g, 179, 100, 19, 3);
                }
            }
        }
        /// <summary>商品が届かない場合の案内枠を表示します。</summary>
        private void DrawFAQFrame(kairo.unity.ui.Graphics g, int x, int y)
        {
            apdat_.resWindowItem_.DrawSeb(g, x, y, 24);
            g.SetColor(255, 255, 255);
            g.DrawString("商品が届かない場合コチラ", x, y + 4, 2);
            // Elements 6 and 7 of the sprite data are added to the drawn position, and elements 4
            // and 5 are passed next. The touch region registered with 0x270000 therefore follows
            // the sprite that was just drawn.
            int[] sprite = apdat_.resWindowItem_.seb[24].GetSprite(0, 0);
            surface.GameView.AddTouch(g, 4, x + sprite[6], y + sprite[7], sprite[4], sprite[5],
                              0x270000);
        }

        /// <summary>イベントのハイスコアの初期化を行います。</summary>
        private void InitHighScore()
        {
            // Any earlier resource manager is released before it is replaced, so calling this
            // again does not keep the old one alive.
            if (resEvent_ != null)
            {
                resEvent_.Dispose();
            }
            resEvent_ = new kairo.unity.ui.ResourceManager("img0.inf", "seb0.inf", null, null, null, null, null);
            resEvent_.Load(kairo.unity.io.RecordStore.ReadRecord(1, 7), 3);
        }
        /// <summary>イベントのハイスコアの更新を行います。</summary>
        private bool ProHighScore()
        {
            // Each update advances seb[5] by one frame, and soft label 3 closes the screen. The
            // method returns true in both cases.
            apdat_.resCom_.seb[5].Frame();
            if (apdat_.IsPushSoftLabel(3))
            {
                Pop();
            }
            return true;
        }
    }
}
