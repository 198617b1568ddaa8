/*
 * Runs the title screen: an intro animation, then a start/high-score menu and a two-slot save
 * picker that either loads a game or starts a new one. Init loads the title resources, applies the
 * saved sound settings and builds a small scene of the player character and two enemies, chosen
 * from saved title-scene data when possible. Update and Draw share processStep_, moveFrame_ and
 * fadeFrame_, so the intro steps 0 to 3 advance in Update and are rendered in Draw from the same
 * counters. Touch regions registered in Draw come back through SetTouchValue and GetTouchValue,
 * keyed by the upper 16 bits of the touch type. A new game goes through newGameDialog_, whose
 * result Update polls on later frames.
 */
using System;
using kairo.unity.graph;
using kairo.unity.ui;
using kairo.unity.surface;
using kairo.unity.form;
using kairo.unity.io;
using kairo.unity.util;
using main;
using Font = kairo.unity.ui.Font;
using System.Threading;

namespace form {

public class TitleForm : MyFormBase {

private const int RESTITLE_SEB_ICON = 0;
private const int RESTITLE_SEB_LAYOUT = 1;
private const int RESTITLE_SEB_LOGO = 2;
private const int RESTITLE_SEB_SELECT = 3;
private const int RESTITLE_SEB_SKY = 4;
private const int RESTITLE_SEB_AD_OFF = 5;

private const int STATE_MENU = 0;
private const int STATE_SAVESLOT = 1;
/// <summary>
/// Either STATE_MENU or STATE_SAVESLOT; change it only through ChangeState so the soft labels
/// match.
/// </summary>
private int state_;
/// <summary>
/// Soft label ids per state, indexed by state_: the menu uses ids 11 and 2, the save picker 0 and
/// 3. Update checks IsPushSoftLabel with these same ids.
/// </summary>
private static readonly int[][] softLabels_ = {
  new int[]{ 11, 2, },
  new int[]{ 0,  3, },
};

private const int MENU_START = 0;
private const int MENU_HIGH_SCORE = 1;
private const int MENU_END = 2;
// The new-game form is SubForm type 14.
private const int FRM_NEWGAME = 14;
// Width of the title area the title text is centred in.
private const int TITLE_TEXT_WIDTH = 240;
/// <summary>
/// Menu cursor, kept in 0..MENU_END-1 by modular wrap in Update.
/// </summary>
private int selMenu_;
private static String[] menuList_ = { "スタート", "ハイスコア" };

/// <summary>
/// Counts consecutive updates with key state 2048 held; it resets to 0 on release, and STAR turns
/// on once the count passes 40.
/// </summary>
private int POUND_PRESS_CNT;
private Boolean STAR;

/// <summary>
/// Slot index 0 or 1, wrapped by up/down in the save picker and shown as "n/2" in the window title.
/// </summary>
private int selectSave_;
private int currentSave_;

/// <summary>
/// Field offsets into each int[OBJP_END] scene-object array; X, Y and their start/end values are
/// 12-bit fixed point (pixels times 4096).
/// </summary>
private const int OBJP_TYPE = 0;
private const int OBJP_X = 1;
private const int OBJP_Y = 2;
private const int OBJP_SEB = 3;
private const int OBJP_FRAME = 4;
private const int OBJP_END_X = 5;
private const int OBJP_END_Y = 6;
private const int OBJP_WAIT = 7;
private const int OBJP_STEP = 8;
private const int OBJP_START_X = 9;
private const int OBJP_START_Y = 10;
private const int OBJP_INDEX = 11;
private const int OBJP_END = 12;

private const int OBJTYPE_CHAR = 0;
private const int OBJTYPE_ENEMY = 1;

/// <summary>
/// Touch ids carry the kind in the upper 16 bits and a row or item index in the lower bits, so a
/// registered value such as TOUCHTYPE_MENU | 1 is masked back to TOUCHTYPE_MENU before dispatch.
/// </summary>
private const int TOUCHTYPE_SAVE = 131072;
private const int TOUCHTYPE_MENU = 196608;
private const int TOUCHTYPE_AD_OFF = 2490368;

/// <summary>
/// Scene objects built by AddObject, moved by ProObject and reordered in place by DrawObject's
/// depth sort.
/// </summary>
private java.util.Vector objects_;

public const int FADE_NONE = -1;
public const int FADE_IN = 0;
public const int FADE_OUT = 1;
/// <summary>
/// fadeFrame_ counts 0..FADE_MAX_FRAME for the white overlay drawn at the end of Draw; fadeType_
/// picks the direction or FADE_NONE.
/// </summary>
private int fadeFrame_, fadeType_;
private const int FADE_MAX_FRAME = 10;

private SubForm newGameDialog_;
private Boolean intro_;
/// <summary>
/// processStep_ 0 waits out the initial fade, 1 pauses, 2 scrolls the view and flashes, and 3 is
/// the interactive menu; moveFrame_ counts frames within steps 1 and 2.
/// </summary>
private int processStep_, moveFrame_;
/// <summary>
/// Per-instance copy of the layout sprites; fields 6 and 7 (x, y) are converted to 12-bit fixed
/// point so ProCloud can move them by fractions of a pixel.
/// </summary>
private int[][] sprite_;
private SubForm takeDataDialog_;
internal Boolean alphaOff_;
internal int x_ = 60, y_ = 60;

/// <summary>
/// Vertical logo offsets from -3 to 3, one entry per Draw, giving a 48-frame bob cycle.
/// </summary>
private int[] logoTable_= {
  0,0,0,0,-1,-1,-1,-1,-2,-2,-2,-2,-3,-3,-3,-3,-2,-2,-2,-2,-1,-1,-1,-1,0,0,0,0,1,1,1,1,2,2,2,2,3,3,3,3,2,2,2,2,1,1,1,1,
};
/// <summary>
/// 0 selects the row read from sysSave_.ints[8+slot], 1 the row read from ints[6+slot]; changed by
/// left/right or by touching a row.
/// </summary>
private int selectSaveType_;
/// <summary>
/// Set by touching the ad-off button; Update consumes it on the next menu frame, and it is cleared
/// in any other state.
/// </summary>
private Boolean adOffMarket_;
private int logoFrame_;
/// <summary>
/// Frame counter used for blinking and arrow wiggle; it wraps to 0 before overflow.
/// </summary>
internal int frame_;
internal long[] time_;
private static long testTime_ = java.lang.JSystem.CurrentTimeMillis ();
 
public TitleForm ()
  :base (1) {
}

/*****************************************************
  basic methods
******************************************************/

public override String ToString () {
  return "TitleForm:" + state_;
}

/// <summary>
/// Creates title resources, resets intro counters and the sound channels, then builds the scene
/// objects and layout copy. fadeType_ starts at 0 (FADE_IN), which Update's step 0 counts down
/// before the intro BGM starts.
/// </summary>
public override Boolean Init () {
  base.Init ();
  canvas_.SetBackground (Graphics.GetColorOfRGB (255, 255, 255)); 
  apdat_.resTitle_ = new ResourceManager (null, null, null, null, null, null, null);
  apdat_.resTitle_.Load (RecordStore.ReadRecord (1, 4), 3);
  processStep_ = 0;
  fadeFrame_ = 0; fadeType_ = 0; moveFrame_ = 0;
  ChangeState (STATE_MENU);
  selMenu_ = MENU_START;
  selectSave_ = apdat_.sysSave_.ints[AppData.INT_SYS_SELECT_SAVE];
  currentSave_ = apdat_.sysSave_.ints[AppData.INT_SYS_SELECT_SAVE];

  // サウンド更新
  SoundPlayer player = SoundPlayer.GetInstance ();
  // Volume is the saved level times a per-channel scale, and a saved level of 0 also mutes the
  // channel.
  player.SetVolume (AppData.CHANNEL_BGM, apdat_.sysSave_.ints[AppData.INT_SYS_BGM] * AppData.SOUND_BGM_VOLUME);
  player.SetMute (AppData.CHANNEL_BGM, apdat_.sysSave_.ints[AppData.INT_SYS_BGM] == 0);
  player.SetVolume (AppData.CHANNEL_SE, apdat_.sysSave_.ints[AppData.INT_SYS_SE] * AppData.SOUND_SE_VOLUME);
  player.SetMute (AppData.CHANNEL_SE, apdat_.sysSave_.ints[AppData.INT_SYS_SE] == 0);
  POUND_PRESS_CNT = 0;
  STAR = false;

  newGameDialog_ = new SubForm (FRM_NEWGAME);
  objects_ = new java.util.Vector ();
  intro_ = false;
  // The player character walks from (240,730) to (170,680) in the first 60 animated updates.
  AddObject (OBJTYPE_CHAR, 240, 730, 170, 680, 3, 0, 0);
  bool addChar = true;
  // Saved title-scene data is an int count followed by that many bytes; each index whose byte is 0
  // and whose enemy exists becomes a candidate.
  if (0 < apdat_.sysSave_.bins[AppData.BIN_SYS_TITLE_SCENE].Length) {
    try {
      java.io.ByteArrayInputStream bis = new java.io.ByteArrayInputStream (apdat_.sysSave_.bins[AppData.BIN_SYS_TITLE_SCENE]);
      int size = StreamUtil.ReadInt (bis);
      byte[] droped = new byte[size];
      java.util.Vector dropedList = new java.util.Vector ();
      for (int i = 0; i < droped.Length; i++) {
        droped[i] = (byte)StreamUtil.ReadByte (bis);
        if (droped[i] == 0) {
          if (i < apdat_.enemyList_.Length && apdat_.enemyList_[i] != null)
            dropedList.AddElement (new int[]{ i });
        }
      }
      // At least three candidates are needed; two are drawn at random and each pick is removed, so
      // the two enemies always differ.
      if (2 < dropedList.Size ()) {
        for (int i = 0; i < 2; i++) {
          int index = main.AppData.GetRandInt (dropedList.Size ());
          int enemyIndex = ((int[])dropedList.ElementAt (index))[0];
          if (i == 0)
            AddObject (OBJTYPE_ENEMY, 260, 740, 189, 693, 4, 0, enemyIndex);
          if (i == 1)
            AddObject (OBJTYPE_ENEMY, 253, 713, 214, 693, 4, 0, enemyIndex);
          dropedList.RemoveElementAt (index);
        }
        addChar = false;
      }
    } catch (Exception) {
      // Any read failure empties objects_ and falls back to the fixed enemy pick below.
      objects_.RemoveAllElements ();
      addChar = true;
    }
  }
  // Fallback: the first two enemies that exist and whose firstFriend_ is not 1, in list order.
  if (addChar) {
    int count = 0;
    for (int i = 0; i < apdat_.enemyList_.Length; i++) {
      data.Enemy enemy = apdat_.enemyList_[i];
      if (enemy == null || enemy.firstFriend_ == 1)
        continue;
      if (count == 0)
        AddObject (OBJTYPE_ENEMY, 260, 740, 189, 693, 4, 0, i);
      if (count == 1)
        AddObject (OBJTYPE_ENEMY, 253, 713, 214, 693, 4, 0, i);
      count++;
      if (2 <= count)
        break;
    }
  }

  // スプライト複製
  int[][] tmp = apdat_.resTitle_.seb[RESTITLE_SEB_LAYOUT].GetSprites (0);
  // Copied element by element, so the fixed-point conversion and ProCloud's per-frame edits only
  // touch this copy.
  sprite_ = new int[tmp.Length][];
  for (int i = 0; i < tmp.Length; i++) {
    sprite_[i] = new int[tmp[i].Length];
    for (int j = 0; j < tmp[i].Length; j++)
      sprite_[i][j] = tmp[i][j];
  }

  // 固定小数点数
  for (int i = 0; i < sprite_.Length; i++) {
    // Shift by 12 equals times 4096; DrawLayOut divides by 4096 to get pixels back.
    sprite_[i][6] <<= 12;
    sprite_[i][7] <<= 12;
  }

  alphaOff_ = false;
  // Without alpha rectangle support the sun and the fade overlay are skipped.
  if (!Graphics.CheckAlphaRectEnable ())
    alphaOff_ = true;

  selectSave_ = apdat_.sysSave_.ints[AppData.INT_SYS_SELECT_SAVE];
  currentSave_ = apdat_.sysSave_.ints[AppData.INT_SYS_SELECT_SAVE];
  selectSaveType_ = MENU_HIGH_SCORE;

  app_.ResetOrientation();
  IApplication app = IApplication.GetCurrentApp ();
  // Linear filtering is on when either screen dimension is 480 or less.
  canvas_.SetLinearFilterEnable (app.GetWidth () <= 480 || app.GetHeight () <= 480);
  if (kairo.common.cfg.Config.ADMOB_ENABLE) {
    // AdMobViewをおさめる角度を決める
    int Orientation = app_.GetOrientation();
    // In landscape the stored ad orientation is rotated one step, wrapping 3 to 0.
    if (app_.GetWidth() > app_.GetHeight()) Orientation = (Orientation + 1) % 4;
    apdat_.sysSave_.ints[AppData.INT_SYS_AD_ORIENTATION] = Orientation;
  }

  apdat_.PlayBgm (AppData.BGM_NONE);

  return true;
}

/// <summary>
/// Called each menu frame; once the intro track reports SOUND_STATE_END it starts the title BGM,
/// and intro_ ensures the switch happens only once per intro.
/// </summary>
public void PlayBGM () {
  if (!cfg.MyConfig.SOUND_LOAD_OK)
    return;

  if (!intro_ && apdat_.resSound_.sound[AppData.BGM_INTRO].GetState () == ResourceManager.SOUND_STATE_END) {
    apdat_.PlayBgm (AppData.BGM_TITLE);
    intro_ = true;
  }
}

/// <summary>
/// Per-frame logic. Enter during steps 0 to 2 skips straight to the menu: objects snap to their end
/// positions, the fade is cancelled and the intro BGM restarts.
/// </summary>
public override Boolean Update () {
  base.Update ();
  ProCloud ();
  if (processStep_ != 3 && canvas_.CheckKeyPulse (PadState.PAD_STATE_ENTER)) {
    ProObject (true);
    fadeFrame_ = 0; fadeType_ = FADE_NONE;
    apdat_.PlayBgm (AppData.BGM_INTRO); // introからやり直す
    processStep_ = 3;
    ChangeState (STATE_MENU);
    return true;
  }
  if (processStep_ == 0) {
    if (fadeType_ != FADE_NONE) {
      // With fadeFrame_ starting at 0 this returns true for 10 updates; on the 11th the step moves
      // to 1 and the intro BGM begins.
      if (FADE_MAX_FRAME < ++fadeFrame_) {
        fadeFrame_ = 0; fadeType_ = FADE_NONE; moveFrame_ = 0; processStep_ = 1;
        apdat_.PlayBgm (AppData.BGM_INTRO); // Bgm再生開始
        return false;
      }
      return true;
    }
  } else if (processStep_ == 1) {
    // Step 1 holds for 21 updates before the scroll starts.
    if (20 < ++moveFrame_) {
      moveFrame_ = 0; processStep_ = 2;
    }
  } else if (processStep_ == 2) {
    // A white flash over moveFrame_ 1 to 11: frames 1 to 6 ease fadeFrame_ 0 to 10, frames 7 to 11
    // ease it back using moveFrame_-6 = 1 to 5.
    if (++moveFrame_ < 12) {
      fadeType_ = FADE_OUT;
      if (moveFrame_ <= 6) {
        fadeFrame_ = Graph.Easing (0, FADE_MAX_FRAME, 6, moveFrame_, Graph.EASING_NONE);
      } else {
        fadeFrame_ = Graph.Easing (FADE_MAX_FRAME, 0, 6, moveFrame_ - 6, Graph.EASING_NONE);
      }
    } else {
      fadeFrame_ = 0; fadeType_ = FADE_NONE;
    }
    ProObject (false);
    // At moveFrame_ 61 objects snap to their end points and the menu opens.
    if (60 < moveFrame_) {
      ProObject (true);
      processStep_ = 3;
      ChangeState (STATE_MENU);
    }
  } else {
    ProObject (true);
    PlayBGM ();
    // newGameDialog_ reports a result of 1 or more when confirmed; it is reset to -1 first so the
    // game is not started twice.
    if (1 <= newGameDialog_.result_) {
      newGameDialog_.result_ = -1;
      try {
        apdat_.NewGame (selectSave_, newGameDialog_.targetEnemy_, newGameDialog_.textAry_[0], newGameDialog_.takeData_, newGameDialog_.value2_==1);
      } catch (Exception e) {
        apdat_.save_ = null;
        if (kairo.common.cfg.Config.PRINT)
          kairo.unity.util.Log.Info(e);
        apdat_.save_ = null;
        return Push (SubForm.MakeDialog ("ゲーム開始に失敗しました"));
      }
      return formMan_.ChangeCurrentForm (apdat_.frmGame_, false);
    } else {
      // Taking the remainder keeps the counter from overflowing: at Int32.MaxValue-1 the next
      // value is 0.
      frame_ = ((frame_ + 1) % Int32.MaxValue);
      if(canvas_.CheckKeyState(2048)) { // ☆ ♫ #
	POUND_PRESS_CNT++;
	if(POUND_PRESS_CNT > 40) {
	  STAR = true;
	}
      } else {
	POUND_PRESS_CNT = 0;
      }
      // The billing form is pushed only from the menu; a touch that arrived in another state is
      // discarded by the next line.
      if (state_ == STATE_MENU && adOffMarket_) {
        // 広告非表示のマーケット誘導
        adOffMarket_ = false;
        system.billing.MyBilling billing = system.billing.MyBilling.GetInstance();
        system.form.BillingForm form = new system.form.BillingForm(4, true);
        form.item_ = billing.GetItem(0);
        return Push(form);
      }
      adOffMarket_ = false;
      if (state_ == STATE_MENU) {
        apdat_.resCom_.seb[AppData.SEB_CURSOR].Frame ();
        if (canvas_.CheckKeyRepeat (PadState.PAD_STATE_LEFT)) {
          // Wraps over the two entries, e.g. (0 - 1 + 2) % 2 = 1.
          selMenu_ = (selMenu_ - 1 + MENU_END) % MENU_END;
        }
        if (canvas_.CheckKeyRepeat (PadState.PAD_STATE_RIGHT)) {
          selMenu_ = (selMenu_ + 1 + MENU_END) % MENU_END;
        }
        // dialog_.value1_ tells which menu dialog returned: 0 is the exit prompt, where result 0
        // removes all forms, and 1 opens the site URL on result 0.
        if (dialog_ != null) {
          if (dialog_.value1_ == 0 && dialog_.result_ == 0) {
            dialog_ = null;
            return formMan_.RemoveAllForms ();
          }
          if (dialog_.value1_ == 1 && dialog_.result_ == 0) {
            dialog_ = null;
            kairo.unity.ui.Canvas.OpenBrowser (kairo.common.cfg.Config.URL_SITE);
          }
          dialog_ = null;
        }
        if (apdat_.IsPushSoftLabel (2)) {
          dialog_ = SubForm.MakeDialog ("ゲームを終了します", "はい\tいいえ", 1);
          dialog_.value1_ = 0;
          return formMan_.Push (dialog_);
        } else if (apdat_.IsPushSoftLabel (11)) {
          kairo.unity.ui.Canvas.OpenBrowser(kairo.common.cfg.Config.URL_SITE);
          return true;
	} else if(canvas_.CheckKeyPulse(kairo.unity.ui.PadState.PAD_STATE_ENTER)) {
          if (selMenu_ == MENU_START) {
            ChangeState (STATE_SAVESLOT);
          } else if (selMenu_ == MENU_HIGH_SCORE) {
            // ハイスコアをハイスコアウィンドへ
            return Push (new SubForm (SubForm.TYPE_HIGH_SCORE));
          }
        }
      } else if (state_ == STATE_SAVESLOT) {
        apdat_.resCom_.seb[AppData.SEB_CURSOR].Frame ();
        // Both axes wrap over two values: up/down changes the slot, left/right the row type.
        int loop = 2;
        if (canvas_.CheckKeyRepeat (kairo.unity.ui.PadState.PAD_STATE_UP)) {
          selectSave_ = (selectSave_ - 1 + loop) % loop;
        }
        if (canvas_.CheckKeyRepeat (kairo.unity.ui.PadState.PAD_STATE_DOWN)) {
          selectSave_ = (selectSave_ + 1 + loop) % loop;
        }
        if (canvas_.CheckKeyRepeat (kairo.unity.ui.PadState.PAD_STATE_LEFT)) {
          selectSaveType_ = (selectSaveType_ - 1 + 2) % 2;
        }
        if (canvas_.CheckKeyRepeat (kairo.unity.ui.PadState.PAD_STATE_RIGHT)) {
          selectSaveType_ = (selectSaveType_ + 1 + 2) % 2;
        }
        // The carry-over data prompt is checked before dialog_, and its result 0 or 1 chooses
        // whether NewGame passes take = true.
        if (takeDataDialog_ != null) {
          int result = takeDataDialog_.result_;
          takeDataDialog_ = null;
          if (result == 0) {
            // 引継データを使用する
            NewGame (true);
            return true;
          } else if (result == 1) {
            // 引継データは使用しない
            NewGame (false);
            return true;
          }
        }
        // Result from the slot menu pushed for row type 1 with an existing save: 0 continues, 1
        // starts a new game, offering carry-over data if any is stored, and 2 marks the slot empty
        // in INT_SYS_SAVE and saves the system data, ignoring a save failure.
        if (dialog_ != null) {
          int result = dialog_.result_;
          dialog_ = null;
          
          if (result == 0) {
            // はい
            ContinueGame ();
          } else if (result == 1) {
            // いいえ
            // 固いしてなければ引継データの使用を確認
            if (0 < apdat_.sysSave_.bins[AppData.BIN_SYS_INHERITANCE_DATA].Length) {
              takeDataDialog_ = SubForm.MakeDialog ("引継データを使用しますか", "はい\tいいえ");
              return Push (takeDataDialog_);
            }
            NewGame (false);
          } else if (result == 2) {
            // ゲーム消去
            apdat_.sysSave_.ints [ AppData.INT_SYS_SAVE + selectSave_ ] = AppData.NO_SAVE;
            try {
              apdat_.SaveSystem ();
            } catch (System.Exception) {
            }
          }
          return false;
        }
        if (canvas_.CheckKeyPulse (PadState.PAD_STATE_ENTER)) {
          // Row type 0 reads ints[8+slot], type 1 reads ints[6+slot]; this indexing is repeated in
          // ContinueGame and DrawSaveSlot.
          if (apdat_.sysSave_.ints[(selectSaveType_ == 0 ? 8 : 6) + selectSave_] != AppData.NO_SAVE) {
            if (selectSaveType_ == 0) {
              ContinueGame();
              return true;
            }
            // The dialog's y of 105 + type*47 follows the 47-pixel row spacing used in
            // DrawSaveSlot.
            dialog_ = new SubForm (13, 136, 105 + selectSaveType_*47);
            dialog_.value1_ = selectSave_;
            return Push (dialog_);
          } else {
            // データがない
            if (0 < apdat_.sysSave_.bins[AppData.BIN_SYS_INHERITANCE_DATA].Length) {
              takeDataDialog_ = SubForm.MakeDialog ("引継データを使用しますか", "はい\tいいえ");
              return Push (takeDataDialog_);
            } else {
              NewGame (false);
              return false;
            }
          }
        } else if (apdat_.IsPushSoftLabel (3)) {
          ChangeState (STATE_MENU);
        }
      }
    }
  }
  return true;
}

/// <summary>
/// Loads the selected slot and switches to the game form, passing true to LoadGame for row type 0.
/// The slot is rechecked here because the slot dialog can call this too.
/// </summary>
private void ContinueGame () {
  if (apdat_.sysSave_.ints[(selectSaveType_ == 0 ? 8 : 6) + selectSave_] != AppData.NO_SAVE) {
    try {
      // Soft labels are blanked before loading so they do not stay on screen during the switch.
      canvas_.SetSoftLabel (String.Empty, String.Empty, null, null);
      canvas_.UpdateSoftLabel ();
      apdat_.LoadGame (selectSave_, selectSaveType_ == 0);
      formMan_.ChangeCurrentForm (apdat_.frmGame_, false);
    } catch (Exception e) {
      // A failed load leaves no half-loaded save behind before the error dialog is shown.
      apdat_.save_ = null;
      if (kairo.common.cfg.Config.PRINT)
        kairo.unity.util.Log.Info(e);
      formMan_.Push (SubForm.MakeDialog ("ロードに失敗しました"));
    }
  } else {
    formMan_.Push (SubForm.MakeDialog ("セーブデータがありません"));
  }
}

/// <summary>
/// Fills the shared newGameDialog_ with the slot and carry-over flag and pushes it; the game starts
/// later, when Update sees its result_.
/// </summary>
private void NewGame (Boolean take) {
  newGameDialog_.takeData_ = (take);
  newGameDialog_.arg1_ = (selectSave_);
  Push (newGameDialog_);
}

/// <summary>
/// Draws the frame for the current processStep_; height is the extra game height beyond 240, used
/// to push layout and menu items down.
/// </summary>
public override void Draw (Graphics g) {
  base.Draw (g);
  int height = view_.GetGameHeight () - 240;

  g.SetColor (0, 0, 0);
  g.FillRect (0, 0, view_.GetGameWidth (), view_.GetGameHeight ());
  if (processStep_ != 3)
    surface.GameView.AddTouch (4);

  // During steps 0 and 1 the sky is unscrolled, the layout fully settled (ratio 480 is capped at
  // 100) and the sun at full glare.
  if (processStep_ == 0 || processStep_ == 1) {
    DrawSky (g, 0, 0);
    DrawLayOut (g, 0, 0 + 480 + height, 480);
    DrawSun (g, 24, 24, 0);
  } else if (processStep_ == 2) {
    // y eases from 0 to 480 over 40 frames; the sky and layout scroll up by y while the layout
    // parallax and sun ratios grow toward 100.
    int y = Graph.Easing (0, 480, 40, moveFrame_, Graph.EASING_GATINGOPEN);
    DrawSky (g, 0, -y);
    DrawLayOut (g, 0, -y + 480 + height, y*100/480);
    DrawSun (g, 24, 24 - y, y*100/240);
    DrawObject (g, -y + height);
  } else {
    DrawSky (g, 0, -480);
    DrawLayOut (g, 0, height, 100);
    DrawObject (g, -480 + height);
    logoFrame_ = (logoFrame_ + 1) % logoTable_.Length;
    apdat_.resTitle_.DrawSeb (g, 0, 10 + logoTable_[logoFrame_], RESTITLE_SEB_LOGO);
    if (state_ == STATE_MENU) {
      String[] list = menuList_;
      g.SetColor (255, 255, 255);
      for (int i = 0; i < list.Length; i++) {
        // Menu rows sit 26 pixels apart starting at 160 + height; the selected row uses SEB frame
        // 1 and gets the icon.
        apdat_.resTitle_.DrawSeb (g, 2, -26 + 186 + i*26 + height, RESTITLE_SEB_SELECT, selMenu_ == i ? 1 : 0);
        g.SetColor (i==0 ? Graphics.GetColorOfRGB(255, 255, 255) : Graphics.GetColorOfRGB(200, 200, 200));
        g.DrawString (list[i], 46, -26 + 192 + i*26 + height, kairo.unity.ui.Image.TOP | kairo.unity.ui.Image.HCENTER);
        if (i == selMenu_) {
          apdat_.resTitle_.DrawSeb (g, 85, -26 + (186+2) + i*26 + height, RESTITLE_SEB_ICON);
        }
        surface.GameView.AddTouch(g, 3, 2, -26 + 186 + i*26 + height, apdat_.resTitle_.seb[RESTITLE_SEB_SELECT], 0, TOUCHTYPE_MENU | i);
      }
      // 広告非表示ボタン
      system.billing.MyBilling billing = system.billing.MyBilling.GetInstance();
      // The ad-off button appears only while billing item 0 has state 0; frame_/10 % 2 toggles its
      // look every 10 frames.
      if (state_ == STATE_MENU && billing.GetItem(0).GetState() == 0) {
        g.SetOrigin (0, 0);
        int width = 115;
        int height2 = 19;
        int x = view_.GetGameWidth() - width;
        int y = view_.GetGameHeight() - height2 - 6;
        int[] region = system.form.BillingForm.DrawAdOffButtoan(g, x, y, width, height2, frame_/10 % 2);
        if (region != null) {
          surface.GameView.AddTouch(g, 2, region[0], region[1], region[2], region[3], TOUCHTYPE_AD_OFF, TouchOption.Create().Margin(10, 10, 10, 10));
        }
      }
      // 言語ボタン
      Graphics.SetAutoTextLayout(true);
      system.form.LanguageForm.DrawButton(g, new ThreadStart(delegate() {
	formMan_.ChangeCurrentForm (apdat_.frmBoot_, false);
      }), 20);
      Graphics.SetAutoTextLayout(false);
      // タイトル文字
      if (!Jp() && kairo.unity.util.Language.GetLanguageCode() != null && kairo.unity.util.Language.GetLanguageCode() != "en-US" && kairo.unity.util.Language.GetLanguageCode() != "zh-CN" && !kairo.unity.util.Language.GetLanguageCode().StartsWith("*")) { // 繁体字の詳細区分は無視
	String str = LT("開拓サバイバル島");
        g.PushFont (AppData.FONT_STRING_KAITAKU);
        // The backing box is at least 80 pixels wide and centred on TITLE_TEXT_WIDTH/2 = 120.
        int w = main.AppData.ClampMin (g.StringWidth (str), 80);
        int y = 130;
        g.SetColor (0, 0, 0, 96);
        g.FillRect (TITLE_TEXT_WIDTH/2 - w/2 - 1, y - 0.5f,
                    w + 2, g.GetFont ().GetHeight () + 1);
        g.SetColor (255, 255, 255);
        g.DrawString (str, TITLE_TEXT_WIDTH/2, y, (kairo.unity.ui.Image.TOP | kairo.unity.ui.Image.HCENTER));
        g.PopFont ();
      }
      // The login button is drawn only while this form is on top, e.g. not under a pushed dialog.
      if (apdat_.IsTopForm(this)) {
        system.form.LoginForm.DrawButton(g, 20, 20);
      }
      if (kairo.common.cfg.Config.DEBUG && kairo.common.cfg.Config.SHOW_DEBUG && !app_.GetFormManager().IsCapturing()) {
        // デバッグ情報
        String userId = "None";
        system.KairoService ks = system.KairoService.GetInstance();
        if (ks != null) {
          userId = ks.GetUserId();
        }
        g.SetColor (kairo.unity.ui.Graphics.GetColorOfRGB(255, 0, 0));
        // Minor version is zero-padded to two digits.
        g.DrawString ("DEBUG[" + kairo.common.cfg.Config.PROGRAM_MAJER + "." + kairo.unity.util.StringUtil.FormatString (java.lang.JString.ValueOf(kairo.common.cfg.Config.PROGRAM_MINOR), 2, '0') + "]", 2, 2);
        g.DrawStringBold ("User ID:" + userId, 2, 2*8, kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255), kairo.unity.ui.Image.LEFT | kairo.unity.ui.Image.TOP);
        g.DrawStringBold ("2018/07/13 16:05:36", view_.GetGameWidth() - 2*1, 40, kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255), kairo.unity.ui.Image.TOP | kairo.unity.ui.Image.RIGHT);
	kairo.unity.ui.IApplication app = kairo.unity.ui.IApplication.GetCurrentApp();
	String apath = app.GetPackageName();
        g.DrawStringBold (apath, view_.GetGameWidth() - 2*1, 5*2*8, kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255), kairo.unity.ui.Image.TOP | kairo.unity.ui.Image.RIGHT);
      }
    }
    if (STAR == true) {
      g.SetColor (kairo.unity.ui.Graphics.GetColorOfRGB(255, 0, 0));
      g.DrawString("☆", 2, 1);
    }
    if (state_ == STATE_SAVESLOT) {
      DrawSaveSlot (g);
    }
    if (kairo.common.cfg.Config.TRIAL_VERSION) {
      // 体験版だよ
      g.SetColor (kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
      g.DrawStringBold ("体験版", 235, 5, kairo.unity.ui.Graphics.GetColorOfRGB(0, 0, 0), Image.TOP | Image.RIGHT);
    }
    if (kairo.common.cfg.Config.DEBUG) {
      // メールリストア回数
      if (0 < market.Market.checkRestoreTime_ || 0 < market.Market.checkOrderRestoreTime_) {
        g.SetColor (255, 0, 0);
        g.DrawString ((market.Market.checkRestoreTime_/60) + ":" + (market.Market.checkRestoreTime_%60), (int)(view_.GetGameWidth()/2), 2, Image.TOP | Image.HCENTER);
        g.DrawString ((market.Market.checkOrderRestoreTime_/60) + ":" + (market.Market.checkOrderRestoreTime_%60), (int)(view_.GetGameWidth()/2), 2+18, Image.TOP | Image.HCENTER);
      }
    }
  }
  // White overlay for fades: FADE_OUT eases alpha up from 0 to 255 and FADE_IN down from 255 to 0
  // over FADE_MAX_FRAME; nothing is drawn at alpha 0.
  if (alphaOff_ == false && fadeType_ != FADE_NONE) {
    int alpha = 0;
    if (fadeType_ == FADE_OUT) {
      alpha = Graph.Easing (0, 255, FADE_MAX_FRAME, fadeFrame_, Graph.EASING_NONE);
    } else {
      alpha = Graph.Easing (255, 0, FADE_MAX_FRAME, fadeFrame_, Graph.EASING_NONE);
    }
    if (alpha != 0) {
      g.SetRenderMode (1, alpha, 255 - alpha);
      g.SetColor (255, 255, 255);
      g.FillRect (0, 0, view_.GetGameWidth (), view_.GetGameHeight ());
      g.SetRenderMode ();
    }
  }
}

public override Boolean Resume () {
  base.Resume ();
  return true;
}

/// <summary>
/// Disposes the title resources created in Init and clears the shared reference.
/// </summary>
public override Boolean Finish () {
  base.Finish ();
  if (apdat_.resTitle_ != null)
    apdat_.resTitle_.Dispose ();
  apdat_.resTitle_ = null;
  surface.GamePad.versionVisible_ = false;
  return true;
}

/// <summary>
/// While processStep_ is 2 or less the menu shows label 0 on both sides; from step 3 on the
/// softLabels_ row for the state is used.
/// </summary>
private void ChangeState (int state) {
  int[] labels = softLabels_[state];
  if (labels != null) {
    if (state == STATE_MENU && !(state == STATE_MENU && 2 < processStep_)) {
      base.SetSoftLabel (main.AppData.softLabels_[0], main.AppData.softLabels_[0], null, null);
    } else {
      base.SetSoftLabel (main.AppData.softLabels_[labels[0]], main.AppData.softLabels_[labels[1]], null, null);
    }
  }
  state_ = state;
}

private void DrawSky (Graphics g, int x, int y) {
  g.SetColor (77, 181, 255);
  g.FillRect (0, 0, view_.GetGameWidth (), view_.GetGameHeight ());

  apdat_.resTitle_.DrawSeb (g, x, 400 + y, RESTITLE_SEB_SKY);
}

/// <summary>
/// Draws every layout sprite with an image index of 0 or more. Lower sprites are shifted down by
/// zure, which shrinks to 0 as ratio reaches 100. With 10 sprites absDepth is 0 for i=0 and 5 for
/// i=9; at ratio 0 (raised to 95) and info[5]=40 the shift is 40*(5*95)/100 = 190.
/// </summary>
private void DrawLayOut (Graphics g, int x, int y, int ratio) {
  ratio += 5;
  if (100 < ratio)
    ratio = 100;
  int[][] sprite = sprite_;
  Image[] img = apdat_.resTitle_.img;
  for (int i = 0; i < sprite.Length; i++) {
    int[] info = sprite[i];
    if (info[1] < 0)
      continue;
    int absDepth = (i+1)*100/(sprite.Length)/20;
    int zure = info[5]*(absDepth*(100-ratio))/100;
    // The last sprite never gets the parallax shift, matching ProCloud, which never moves it.
    if (i == sprite.Length - 1)
      zure = 0;
    g.DrawImage (img[info[1]], x + (int)info[6]/4096, y + (int)info[7]/4096 + zure,
                 info[2], info[3],
                 info[4], info[5]);
  }
}

/// <summary>
/// Drifts every layout sprite except the last one leftward in fixed point; wider sprites (field 4)
/// move slower. Width 0 gives add=2000 and a step of 2500*100*4096/100/10000 = 1024 units (a
/// quarter pixel); width 169 gives add=0 and a step of 204.
/// </summary>
private void ProCloud () {
  for (int i = 0; i < sprite_.Length - 1; i++) {
    int[] sprite = sprite_[i];
    int rep = 100;
    int add = 2000*(100 - (sprite[4]*100/169))/100;
    sprite[6] -= (add+500)*rep*4096/100/10000;
    // Once fully past the left edge the sprite re-enters at x = 240.
    if ((int)sprite[6]/4096 < -sprite[4])
      sprite[6] = TITLE_TEXT_WIDTH<<12;
  }
}

private void FillArcCenter (Graphics g, int x, int y, int size) {
  g.FillArc (x - size/2, y - size/2, size, size, 0, 360);
}

/// <summary>
/// Draws five blended circles of sizes 40 + i³ (40, 41, 48, 67, 104), each grown by ratio percent
/// and offset down-right by its size. Blend alpha falls from 32 at ratio 0 to 0 at 100, and the
/// colour eases toward white.
/// </summary>
private void DrawSun (Graphics g, int x, int y, int ratio) {
  if (alphaOff_)
    return;
  if (100 < ratio)
    ratio = 100;
  g.SetRenderMode (1, 32*(100 - ratio)/100, 255 - 32*(100 - ratio)/100);
  int r = Graph.Easing (255, 255, 100, ratio, Graph.EASING_NONE);
  int g_ = Graph.Easing (248, 255, 100, ratio, Graph.EASING_NONE);
  int b = Graph.Easing (208, 255, 100, ratio, Graph.EASING_NONE);
  g.SetColor (r, g_, b);
  for (int i = 0; i < 5; i++) {
    int size = 40 + i*i*i;
    int add = size*ratio/100;
    size += add;
    FillArcCenter (g, x + size, y + size, size);
  }
  g.SetRenderMode ();
}

public override int GetTouchValue (int type, int index) {
  // Keeps only the upper 16 bits so row-tagged ids like TOUCHTYPE_SAVE | 1 match their case.
  type = (int)(type & 0xFFFF0000L);
  switch (type) {
  case TOUCHTYPE_MENU:
    return selMenu_;
  case TOUCHTYPE_SAVE:
    return selectSaveType_;
  default:
    return base.GetTouchValue (type, index);
  }
}

/// <summary>
/// Stores the value for a touched control; the ad-off touch only raises a flag that Update acts on.
/// </summary>
public override void SetTouchValue (int type, int value) {
  type = (int)(type & 0xFFFF0000L);
  switch (type) {
  case TOUCHTYPE_MENU:
    selMenu_ = value;
    break;
  case TOUCHTYPE_SAVE:
    selectSaveType_ = value;
    break;
  case TOUCHTYPE_AD_OFF:
    adOffMarket_ = true;
    break;
  default:
    base.SetTouchValue (type, value);
    break;
  }
}

public override int GetHashCode () {
  return base.GetHashCode ();
}

public override Boolean OnTouchEvent(TouchEvent e) {
  // Gives the language button and then the login button a chance at the event, stopping with false
  // at the first handler that returns false.
  if (!system.form.LanguageForm.OnTouchEvent(e)) {
    return false;
  }
  if (!system.form.LoginForm.OnTouchEvent(e)) {
    return false;
  }

  return true;
}

/*****************************************************
  ObjectToCharacter methods
******************************************************/

private void AddObject (int type, int x, int y, int endX, int endY, int seb, int wait, int index) {
  // 初期位置, 終着位置, エリア, アニメ間隔, 待機
  int[] info = new int[OBJP_END];
  // Start and current positions are stored times 4096; the start is kept for computing the
  // per-step delta in ProObject.
  info[OBJP_TYPE] = type;
  info[OBJP_START_X] = info[OBJP_X] = x*4096;
  info[OBJP_START_Y] = info[OBJP_Y] = y*4096;
  info[OBJP_END_X] = endX*4096; info[OBJP_END_Y] = endY*4096;
  info[OBJP_SEB] = seb;
  info[OBJP_FRAME] = 0;
  info[OBJP_WAIT] = wait;
  info[OBJP_INDEX] = index;
  objects_.AddElement (info);
}

/// <summary>
/// Advances each object: step 0 counts down OBJP_WAIT, step 1 reuses OBJP_WAIT as a counter for 60
/// moves and animates, step 2 pins the object at its end. skip forces step 2 at once.
/// </summary>
private void ProObject (Boolean skip) {
  for (int i = 0; i < objects_.Size (); i++) {
    int[] object_ = (int[])objects_.ElementAt (i);
    if (skip) {
      object_[OBJP_STEP] = 2;
    }
    if (object_[OBJP_STEP] == 0) {
      object_[OBJP_WAIT]--;
      // With a wait of 0, as every AddObject call here passes, the object enters step 1 in the
      // same call.
      if (object_[OBJP_WAIT] < 0) {
        object_[OBJP_WAIT] = 0;
        object_[OBJP_STEP] = 1;
      }
    }
    if (object_[OBJP_STEP] == 1) {
      object_[OBJP_WAIT]++;
      if (object_[OBJP_WAIT] <= 60) {
        if (object_[OBJP_TYPE] == OBJTYPE_CHAR)
          object_[OBJP_FRAME] = (object_[OBJP_FRAME] + 1) % apdat_.resBody_.seb[3].GetMaxFrame ();
        if (object_[OBJP_TYPE] == OBJTYPE_ENEMY)
          object_[OBJP_FRAME] = (object_[OBJP_FRAME] + 1) % apdat_.resEnemy_.seb[4].GetMaxFrame ();
        // Integer division truncates: the character's x delta is -70*4096/60 = -4778 per step, so
        // 60 steps fall 40 units short until step 2 snaps it exactly to the end.
        int addAddX = (object_[OBJP_END_X] - object_[OBJP_START_X])/60;
        int addAddY = (object_[OBJP_END_Y] - object_[OBJP_START_Y])/60;
        object_[OBJP_X] += addAddX;
        object_[OBJP_Y] += addAddY;
      } else {
        object_[OBJP_STEP] = 2;
      }
    }

    if (object_[OBJP_STEP] == 2) {
      object_[OBJP_X] = object_[OBJP_END_X];
      object_[OBJP_Y] = object_[OBJP_END_Y];
      object_[OBJP_FRAME] = 0;
    }
  }
}

/// <summary>
/// Bubble-sorts objects_ in place by Y so objects lower on screen are drawn later and appear in
/// front; positions are converted back to pixels by dividing by 4096.
/// </summary>
private void DrawObject (Graphics g, int ofy) {
  // Sort
  for (int i = 0; i < objects_.Size () - 1; i++) {
    for (int j = objects_.Size () - 1; i < j; j--) {
      int[] object0 = (int[])objects_.ElementAt (j - 1);
      int[] object1 = (int[])objects_.ElementAt (j);
      int dist0 = object0[OBJP_Y];
      int dist1 = object1[OBJP_Y];
      if (dist0 > dist1) {
        objects_.SetElementAt (object0, j);
        objects_.SetElementAt (object1, j - 1);
      }
    }
  }
  for (int i = 0; i < objects_.Size (); i++) {
    int[] object_ = (int[])objects_.ElementAt (i);
    if (object_[OBJP_TYPE] == OBJTYPE_CHAR) {
      apdat_.charList_[0].Draw (g, object_[OBJP_X]/4096, object_[OBJP_Y]/4096 + ofy, object_[OBJP_SEB], object_[OBJP_FRAME]);
    } else if (object_[OBJP_TYPE] == OBJTYPE_ENEMY) {
      apdat_.enemyList_[object_[OBJP_INDEX]].Draw (g, object_[OBJP_X]/4096, object_[OBJP_Y]/4096 + ofy, 0, object_[OBJP_SEB], object_[OBJP_FRAME]);
    }
  }
}

/// <summary>
/// Draws the save-slot window for selectSave_: row 0 uses ints[8+slot] and row 1 ints[6+slot], 47
/// pixels apart, with the cursor only when this form is on top.
/// </summary>
private void DrawSaveSlot (Graphics g) {
  int height = (view_.GetGameHeight () - 240)/2;
  int y = -26 + 26;
  String title = kairo.unity.util.Language.LT("セーブスロット", String.Empty).Trim();
  
  apdat_.DrawWindow (g, 198, 151, y, title + " " + (selectSave_+1) + "/2", false);
  if (Active ()) {
    // The left and right arrows wiggle by frame_%20/5, i.e. 0 to 3 pixels, changing every 5
    // frames.
    surface.GameView.AddTouch (g, 1, 34-frame_%20/5, 54 + height + 1, apdat_.resCom_.seb[27], 0, 16);
    surface.GameView.AddTouch (g, 1, 203+frame_%20/5, 54 + height + 4, apdat_.resCom_.seb[27], 1, 18);
  }
  int basey = y + 74;
  g.SetColor (60, 100, 200);
  if (selectSaveType_ == 0) {
    g.DrawString ("中断データから再開", 120, basey - 5 + height, (Image.TOP | Image.HCENTER));
  } else if (selectSaveType_ == 1) {
    g.DrawString ("セーブデータを読込", 120, basey - 5 + height, (Image.TOP | Image.HCENTER));
  }
  int x = 29;
  int width = 181;
  int height_ = 41;
  
  y = basey + 10 + height;
  for (int i = 0; i < 2; i++) {
    apdat_.DrawBox (g, x, y, width, height_);
    
    int saveState = apdat_.sysSave_.ints[(i == 0 ? 8 : 6) + selectSave_];
    // An empty row 0 is dimmed with a half-alpha black box and registers no touch region, so it
    // can only be reached with the keys.
    if (saveState == AppData.NO_SAVE && i == 0) {
      apdat_.resCom_.DrawSeb (g, x + 10, y + 15, 85, 1);
      g.SetColor (Graphics.GetColorOfRGB(30, 30, 30));
      g.DrawString ("中断データなし", 7 + x + width/2, y + 15, kairo.unity.ui.Image.HCENTER|kairo.unity.ui.Image.VCENTER);
      g.SetRenderMode(1, 128);
      g.SetColor(0, 0, 0);
      g.FillRect (x, y, width, height_);
      g.SetRenderMode();
      if (selectSaveType_ == i && apdat_.IsTopForm(this)) {
        apdat_.resCom_.seb[AppData.SEB_CURSOR].Draw (g, 7 + x + width - 40, y + 21, apdat_.resCom_.img, -1);
      }
    } else if (saveState == AppData.NO_SAVE && i == 1) {
      if (selectSaveType_ == i) {
        g.SetColor (kairo.unity.ui.Graphics.GetColorOfRGB(200, 200, 255));
        g.FillRect (7 + x + width/2 - 36 - 5, y + 15 - 1, 82, 14);
      }
      surface.GameView.AddTouch (g, 3, 0, y - 5, 240, height_ + 10, TOUCHTYPE_SAVE | i);
      apdat_.resCom_.DrawSeb (g, x + 10, y + 15, 85, 0);
      g.SetColor (Graphics.GetColorOfRGB(30, 30, 30));
      g.DrawString ("空きスロット", 7 + x + width/2, y + 15, kairo.unity.ui.Image.HCENTER|kairo.unity.ui.Image.VCENTER);
      if (selectSaveType_ == i && apdat_.IsTopForm(this)) {
        apdat_.resCom_.seb[AppData.SEB_CURSOR].Draw (g, 7 + x + width - 40, y + 21, apdat_.resCom_.img, -1);
      }
    } else {
      if (selectSaveType_ == i) {
        g.SetColor (kairo.unity.ui.Graphics.GetColorOfRGB(200, 200, 255));
        g.FillRect (7 + x + 90 - 42 - 5, y + 7 - 1, 94, 14);
      }
      surface.GameView.AddTouch (g, 3, 0, y - 5, 240, height_ + 10, TOUCHTYPE_SAVE | i);
      apdat_.resCom_.DrawSeb (g, x + 10, y + 6, 85, (i != 0 ? 0 : 1));
      g.SetColor (kairo.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
      g.DrawString (apdat_.sysSave_.strs[(i == 0 ? 6 : 2) + selectSave_], 7 + x + 90, y + 7, (Image.TOP | Image.HCENTER));
      // The third time value is packed as hhmm, e.g. 905 displays as "09" and "05" via /100 and
      // %100 with zero padding.
      int[] time = apdat_.SplitSaveTime (saveState);
      int year = time[0];
      int month = time[1];
      int hour = time[2];
      g.SetColor (Graphics.GetColorOfRGB(30, 30, 30));
      
      String beginStr = LF ("10,,+2");
      
      g.DrawString (beginStr,
                    LT ("<0>年<1>月 <2>:<3>", StringUtil.FormatString (java.lang.JString.ValueOf (year), 2, ' ') + "\t" + StringUtil.FormatString (java.lang.JString.ValueOf (month), 2, ' ', false) + "\t" + StringUtil.FormatString (java.lang.JString.ValueOf (hour/100), 2, '0', false) + "\t" + StringUtil.FormatString (java.lang.JString.ValueOf (hour%100), 2, '0', false)),
                    7 + x + 70 - 72, y + 24);
      // Money is stored as a decimal string in strs[8+slot] for row 0 and strs[4+slot] for row 1,
      // and is parsed as a long before formatting.
      g.DrawString (YEN ("Ｇ", java.lang.JLong.ParseLong (apdat_.sysSave_.strs[(i == 0 ? 8 : 4) + selectSave_])), x + 172, y + 24, Image.RIGHT | Image.VCENTER);
      if (selectSaveType_ == i && apdat_.IsTopForm(this)) {
        apdat_.resCom_.seb[AppData.SEB_CURSOR].Draw (g, 7 + x + 145, y + 12, apdat_.resCom_.img, -1);
      }
    }
    y += 47;
  }  
  // The prompt is drawn with a bottom anchor, just above where a third row would begin.
  y -= 2; // 調整
  g.SetColor (kairo.unity.ui.Graphics.GetColorOfRGB(125, 158, 116));
  g.DrawString ("データを選択してください", 120, y, Image.BOTTOM | Image.HCENTER);

  g.SetOrigin (0, 0);
}
}
}
