/*
 * Plays a skill's visual effect as a small frame-stepped script of integer command rows. UnPack
 * parses the rows into scriptData_, and PushScript turns them into a queue of commands in script_.
 * Each Updata call runs queued commands from the head until a wait blocks, turns draw and move
 * commands into live entries in effect_, and then steps each entry's counters. DrawEffect renders
 * the live entries around the target position, and hitTiming_ tells callers when an animation
 * crossed a hit frame. Updata returns true once both lists are empty, and Save and Load persist
 * positions, owners and both lists in mid-play.
 */
namespace data
{
	using MyConfig = cfg.MyConfig;
	using AppData = main.AppData;
	using BattleForm = form.BattleForm;
	using StringArrayStream = ext.util.StringArrayStream;
	using Graphics = kairo.unity.ui.Graphics;
	using Graph = kairo.unity.graph.Graph;
	using StreamUtil = kairo.unity.util.StreamUtil;
	using InputStream = java.io.InputStream;
	using OutputStream = java.io.OutputStream;
	using Vector = java.util.Vector;
	
	public class SkillEffect
	{
        /// <summary>
        /// Command codes for the first element of each scriptData_ row; they hold the same values
        /// as the private SCR_ codes that PushScript and Script switch on.
        /// </summary>
        public const int SCRDATA_SEB        = 0;
        public const int SCRDATA_WAIT       = 1;
        public const int SCRDATA_SEB_STOP_MOVE = 2;
        public const int SCRDATA_FLASH      = 3;
        public const int SCRDATA_SEB_MOVE   = 4;
        public const int SCRDATA_BEZIER     = 5;

        /// <summary>
        /// Codes stored as element 0 of every command array in script_; each array keeps the same
        /// field order as the scriptData_ row it came from.
        /// </summary>
        private const int SCR_SEB        = 0;
        private const int SCR_WAIT       = 1;
        private const int SCR_SEB_STOP_MOVE = 2;
        private const int SCR_FLASH      = 3;
        private const int SCR_SEB_MOVE   = 4;
        private const int SCR_BEZIER     = 5;
        
        /// <summary>
        /// Codes stored as element 0 of every live entry in effect_. Each type has its own layout,
        /// and UpdataEffect and DrawEffect read entries by fixed index, so the AddEffect methods
        /// and both readers must change together.
        /// </summary>
        private const int EFF_TYPE_SEB      = 0;
        private const int EFF_TYPE_STOP_MOVE= 1;
        private const int EFF_TYPE_SEB_MOVE = 2;
        private const int EFF_TYPE_BEZIER   = 3;
        
        /// <summary>
        /// Parsed command rows, each starting with a command code. PushScript builds new arrays
        /// from them and never writes back, so the same rows can be replayed any number of times.
        /// </summary>
        public int[][] scriptData_ = null;
        /// <summary>
        /// Target position. DrawEffect(g) truncates x_ and y_ to int and uses them as the drawing
        /// offset, while z_ is only stored and saved.
        /// </summary>
        public float x_;
        public float y_;
        public float z_;
        /// <summary>
        /// Valid for one Updata call only: cleared at the start of each call and raised when a
        /// plain SEB entry reports a hit on its current frame.
        /// </summary>
        public bool hitTiming_ = false;
        public int hitType_ = -1;	// 敵味方
        public int hitIndex_ = -1;	// 位置
        public int userType_ = -1;	// 敵味方
        public int userIndex_ = -1;	// 位置
        public int userSkillID_ = -1;
        public float userX_;
        public float userY_;
        public float userZ_;
        /// <summary>
        /// Pending commands as int arrays. The head runs first and is removed when done, and a wait
        /// counts down inside its own array.
        /// </summary>
        Vector script_ = null;
        /// <summary>
        /// Running effect entries as int arrays whose counters UpdataEffect advances in place; an
        /// entry is removed when its animation or movement ends.
        /// </summary>
        Vector effect_ = null;

        public SkillEffect()
        {
        }

        /// <summary>
        /// Lazily caches the shared AppData in the static apdat_, which UpdataEffect, DrawEffect
        /// and Load depend on. Instances made only through the constructor or GetCopy rely on an
        /// earlier UnPack having set it. The string is split on commas into the rows of
        /// scriptData_.
        /// </summary>
        public static SkillEffect UnPack(string s)
        {
            if (apdat_ == null)
            {
                apdat_ = AppData.GetInstance();
            }
            StringArrayStream sa = new StringArrayStream(s, ",");
            SkillEffect se = new SkillEffect();
            se.scriptData_ = sa.GetDoubleArray();
            return se;
        }

        /// <summary>
        /// Deep-copies only scriptData_, so the copy shares no rows with this instance. Target,
        /// user info and the running lists are not copied, so the copy needs SetTarget, SetUserInfo
        /// and PushScript before it can play. scriptData_ must be non-null.
        /// </summary>
        public SkillEffect GetCopy()
        {
            SkillEffect copy = new SkillEffect();
            copy.scriptData_ = new int[scriptData_.Length][];
            for (int i = 0; i < scriptData_.Length; i++)
            {
                copy.scriptData_[i] = new int[scriptData_[i].Length];
                for (int j = 0; j < scriptData_[i].Length; j++)
                {
                    copy.scriptData_[i][j] = scriptData_[i][j];
                }
            }
            return copy;
        }

        public void SetTarget(int type, int index, float x, float y, float z)
        {
            hitType_ = type;
            hitIndex_ = index;
            x_ = x;
            y_ = y;
            z_ = z;
        }

        public void SetUserInfo(int type, int index, int skillID, float x, float y, float z)
        {
            userType_ = type;
            userIndex_ = index;
            userSkillID_ = skillID;
            userX_ = x;
            userY_ = y;
            userZ_ = z;
        }
        
        /// <summary>
        /// Restarts playback by discarding any queued commands and running effects, then queuing a
        /// fresh copy of every scriptData_ row. This or Load must run before Updata or DrawEffect,
        /// because both lists are null until then. Rows whose code matches no case are dropped
        /// without notice.
        /// </summary>
        public void PushScript()
        {
            script_ = new Vector();
            effect_ = new Vector();
            for (int i = 0; i < scriptData_.Length; i++)
            {
                int pos_ = scriptData_[i][0];
                int[] sd_ = scriptData_[i];
                switch (pos_)
                {
                    case SCR_SEB:
                        AddCommandSeb(sd_[1],sd_[2],sd_[3]);
                        break;

                    case SCR_WAIT:
                        AddCommandWait(sd_[1]);
                        break;

                    case SCR_SEB_STOP_MOVE:
                    {
                        // Each pos++ hands out the next field index after the code, so seb is 1,
                        // sebFrame 2, moveFrame 3, and so on up to endY at 7.
                        int pos = 1;
                        int seb = pos++;
                        int sebFrame = pos++;
                        int moveFrame = pos++;
                        int startX = pos++;
                        int startY = pos++;
                        int endX = pos++;
                        int endY = pos++;
                        AddCommandSebStopMove(sd_[seb], sd_[sebFrame], sd_[moveFrame], sd_[startX], sd_[startY], sd_[endX], sd_[endY]);
                        break;
                    }

                    case SCR_FLASH:
                        AddCommandFlash();
                        break;

                    case SCR_SEB_MOVE:
                    {
                        int pos = 1;
                        int seb = pos++;
                        int moveFrame = pos++;
                        int startX = pos++;
                        int startY = pos++;
                        int endX = pos++;
                        int endY = pos++;
                        AddCommandSebMove(sd_[seb], sd_[moveFrame], sd_[startX], sd_[startY], sd_[endX],sd_[endY]);
                        break;
                    }

                    case SCR_BEZIER:
                    {
                        // The same indexing scheme, with the control point powX, powY placed
                        // between start and end, so endY lands at index 8.
                        int pos = 1;
                        int seb = pos++;
                        int moveFrame = pos++;
                        int startX = pos++;
                        int startY = pos++;
                        int powX = pos++;
                        int powY = pos++;
                        int endX = pos++;
                        int endY = pos++;
                        AddCommandBezier(sd_[seb], sd_[moveFrame], sd_[startX], sd_[startY], sd_[powX], sd_[powY], sd_[endX],sd_[endY]);
                        break;
                    }
                }
            }
        }

        public void AddCommandSeb(int seb, int x, int y)
        {
            script_.AddElement(new int[]{SCR_SEB, seb, x, y});
        }

        public void AddCommandWait(int wait)
        {
            script_.AddElement(new int[]{SCR_WAIT, wait});
        }

        public void AddCommandSebStopMove(int seb, int sebFrame, int moveFrame, int startX, int startY, int endX, int endY)
        {
            script_.AddElement(new int[]{SCR_SEB_STOP_MOVE, seb, sebFrame, moveFrame, startX, startY, endX, endY});
        }

        public void AddCommandFlash()
        {
            script_.AddElement(new int[]{SCR_FLASH});
        }

        public void AddCommandSebMove(int seb, int moveFrame, int startX, int startY, int endX, int endY)
        {
            script_.AddElement(new int[]{SCR_SEB_MOVE, seb, moveFrame, startX, startY, endX, endY});
        }

        public void AddCommandBezier(int seb, int moveFrame, int startX, int startY, int powX, int powY, int endX, int endY)
        {
            script_.AddElement(new int[]{SCR_BEZIER, seb, moveFrame, startX, startY, powX, powY, endX, endY});
        }

        /// <summary>
        /// Puts a wait in front of everything still queued, delaying the rest of the script.
        /// script_ must already exist.
        /// </summary>
        public void InsertCommandWait(int wait)
        {
            script_.InsertElementAt(new int[]{SCR_WAIT, wait}, 0);
        }

        /// <summary>
        /// Runs commands from the head of script_ within one call until one has to wait, so any
        /// number of instant commands can fire in a single update. A wait decrements its counter in
        /// place and blocks while the counter stays positive. For example, WAIT 3 blocks on two
        /// calls; on the third it drops to 0, is removed, and lets the following commands run in
        /// that same call. A wait of 1, 0 or below passes at once.
        /// </summary>
        private bool Script()
        {
            for (; 0 < script_.Size(); )
            {
                int[] data = (int[])script_.FirstElement();
                int pos_ = data[0];
                switch (pos_)
                {
                    case SCR_SEB:
                        AddEffectSeb(data[1],data[2],data[3]);
                        script_.RemoveElementAt(0);
                        break;

                    case SCR_WAIT:
                        data[1]--;
                        if (data[1] <= 0)
                        {
                            script_.RemoveElementAt(0);
                        }
                        else
                        {
                            return true;
                        }
                        break;

                    case SCR_SEB_STOP_MOVE:
                    {
                        int pos = 1;
                        int seb = pos++;
                        int sebFrame = pos++;
                        int moveFrame = pos++;
                        int startX = pos++;
                        int startY = pos++;
                        int endX = pos++;
                        int endY = pos++;
                        AddEffectStopMove(data[seb], data[sebFrame], data[moveFrame], data[startX], data[startY], data[endX], data[endY]);
                        script_.RemoveElementAt(0);
                        break;
                    }

                    case SCR_FLASH:
                        // Sets the static flash_ field on BattleForm to 2; within this class it is
                        // only written, never read.
                        BattleForm.flash_ = 2;
                        script_.RemoveElementAt(0);
                        break;
                        
                    case SCR_SEB_MOVE:
                    {
                        int pos = 1;
                        int seb = pos++;
                        int moveFrame = pos++;
                        int startX = pos++;
                        int startY = pos++;
                        int endX = pos++;
                        int endY = pos++;
                        AddEffectSebMove(data[seb], data[moveFrame], data[startX], data[startY], data[endX], data[endY]);
                        script_.RemoveElementAt(0);
                        break;
                    }

                    case SCR_BEZIER:
                    {
                        int pos = 1;
                        int seb = pos++;
                        int moveFrame = pos++;
                        int startX = pos++;
                        int startY = pos++;
                        int powX = pos++;
                        int powY = pos++;
                        int endX = pos++;
                        int endY = pos++;
                        AddEffectBezier(data[seb], data[moveFrame], data[startX], data[startY], data[powX], data[powY], data[endX], data[endY]);
                        script_.RemoveElementAt(0);
                        break;
                    }

                    // An unrecognised code stays at the head without being removed, so this call
                    // and every later one stop here and the commands behind it remain queued.
                    default:
                        return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Advances the effect by one frame. hitTiming_ is cleared first so it reflects only this
        /// frame. Commands run before the effect step, so an entry added this frame already gets
        /// its first step in the same call. Returns true when nothing is queued or running.
        /// </summary>
        public bool Updata()
        {
            hitTiming_ = false;
            Script();
            UpdataEffect();
            return effect_.Size() == 0 && script_.Size() == 0;
        }

        /// <summary>
        /// Entry layout is code, seb, x, y, then index 4 holds the animation frame that DrawEffect
        /// draws and index 5 holds a started flag; both begin at 0.
        /// </summary>
        public void AddEffectSeb(int seb, int x, int y)
        {
            int pos = 0;
            int wait = 0;
            effect_.AddElement(new int[]{
                                     EFF_TYPE_SEB, seb, x, y, wait, pos
                                 });
        }

        /// <summary>
        /// Entry layout is code, seb, a fixed animation frame at 2, moveFrame at 3, start and end
        /// points at 4 to 7, the start point again at 8 and 9, and the move counter at 10.
        /// </summary>
        public void AddEffectStopMove(int seb, int sebFrame, int moveFrame, int startX, int startY, int endX, int endY)
        {
            int waitSeb = 0;
            effect_.AddElement(new int[]{
                                     EFF_TYPE_STOP_MOVE, seb, sebFrame, moveFrame, startX, startY, endX, endY, startX, startY, waitSeb
                                 });
        }

        /// <summary>
        /// Entry layout is code, seb, moveFrame, start and end points at 3 to 6. UpdataEffect and
        /// DrawEffect then both read index 7 as the move counter and index 8 as the animation
        /// frame; both begin at 0.
        /// </summary>
        public void AddEffectSebMove(int seb, int moveFrame, int startX, int startY, int endX, int endY)
        {
            int wait = 0;
            int sebFrame = 0;
            effect_.AddElement(new int[]{
                                     EFF_TYPE_SEB_MOVE, seb, moveFrame, startX, startY, endX, endY, sebFrame, wait
                                 });
        }

        /// <summary>
        /// Entry layout is code, seb, moveFrame, start at 3 and 4, control point powX, powY at 5
        /// and 6, end at 7 and 8, then the move counter at 9 and the animation frame at 10, both
        /// beginning at 0.
        /// </summary>
        public void AddEffectBezier(int seb, int moveFrame, int startX, int startY, int powX, int powY, int endX, int endY)
        {
            int wait = 0;
            int sebFrame = 0;
            effect_.AddElement(new int[]{
                                     EFF_TYPE_BEZIER, seb, moveFrame, startX, startY, powX, powY, endX, endY, sebFrame, wait
                                 });
        }

        /// <summary>
        /// Steps every running entry once, walking from the end so that RemoveElementAt(i) cannot
        /// shift entries that are still to be visited.
        /// </summary>
        void UpdataEffect()
        {
            for (int i = effect_.Size() - 1;0 <= i; i--)
            {
                int[] data = (int[])effect_.ElementAt(i);
                switch (data[0])
                {
                    case EFF_TYPE_SEB:	// seb
                    {
                        int pos = 1;
                        int seb = pos++;
                        pos++;
                        pos++;
                        int sebFrame = pos++;
                        // Index 5 is a started flag: the first step only sets it, so on the step
                        // where the entry appears, the frame does not advance and no hit is
                        // checked.
                        int waitIndex = 5;
                        if (data[waitIndex] == 0)
                        {
                            data[waitIndex] = 1;
                        }
                        else
                        {
                            int maxFrame_ = apdat_.GetEffectMaxFrame(data[seb]);
                            // This ORs rather than overwrites. With several SEB effects running,
                            // any one that reaches its hit frame sets hitTiming_.
                            hitTiming_ |= apdat_.CheckEffectHit(data[seb],data[sebFrame]);
                            // Adding maxFrame_ before the modulo keeps the result non-negative.
                            // The entry ends when its frame wraps to 0. With maxFrame_ 3, the next
                            // three steps hit-check frames 0, 1 and 2, and the last of them wraps
                            // 2 to 0 and removes the entry.
                            data[sebFrame] = (data[sebFrame] + 1 + maxFrame_) % maxFrame_;
                            if (data[sebFrame] == 0)
                            {
                                effect_.RemoveElementAt(i);
                            }
                        }
                        break;
                    }

                    case EFF_TYPE_STOP_MOVE:	// STOP_MOVE
                    {
                        // Index 3 is moveFrame and index 10 is the move counter. The counter
                        // climbs by one per step from 0, and the entry is removed on the step
                        // after the counter exceeds moveFrame. With moveFrame 5, the counter
                        // reaches 6 on the sixth step and the entry is removed on the seventh. The
                        // animation frame at index 2 is never advanced.
                        int wait = 3, waitIndex = 10;
                        if (data[wait] < data[waitIndex])
                        {
                            effect_.RemoveElementAt(i);
                        }
                        else
                        {
                            data[waitIndex]++;
                        }
                        break;
                    }

                    case EFF_TYPE_SEB_MOVE:
                    {
                        int pos = 1;
                        int sebIndex = pos++;
                        int moveFrame = pos++;
                        pos++;
                        pos++;
                        pos++;
                        pos++;
                        int waitIndex = pos++;
                        int sebFrameIndex = pos++;
                        // The animation loops: unlike the SEB case, wrapping to 0 does not end the
                        // entry. Only the move counter does, under the same rule as STOP_MOVE.
                        int maxFrame_ = apdat_.GetEffectMaxFrame(data[sebIndex]);
                        data[sebFrameIndex] = (data[sebFrameIndex] + 1 + maxFrame_) % maxFrame_;
                        if (data[moveFrame] < data[waitIndex])
                        {
                            effect_.RemoveElementAt(i);
                        }
                        else
                        {
                            data[waitIndex]++;
                        }
                        break;
                    }

                    case EFF_TYPE_BEZIER:	// BEZIER
                    {
                        int pos = 1;
                        int sebIndex = pos++;
                        int moveFrame = pos++;
                        pos++;
                        pos++;
                        pos++;
                        pos++;
                        pos++;
                        pos++;
                        int waitIndex = pos++;
                        int sebFrameIndex = pos++;
                        // Same looping animation and counter rule as SEB_MOVE, with the counter at
                        // index 9 and the frame at index 10.
                        int maxFrame_ = apdat_.GetEffectMaxFrame(data[sebIndex]);
                        data[sebFrameIndex] = (data[sebFrameIndex] + 1 + maxFrame_) % maxFrame_;
                        if (data[moveFrame] < data[waitIndex])
                        {
                            effect_.RemoveElementAt(i);
                        }
                        else
                        {
                            data[waitIndex]++;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Draws at the target position set by SetTarget, with fractional parts dropped.
        /// </summary>
        public void DrawEffect(Graphics g)
        {
            DrawEffect(g, (int)x_, (int)y_);
        }

        /// <summary>
        /// Draws each live entry offset by ofx, ofy. It walks the list from the end like
        /// UpdataEffect, so later-added entries are drawn before earlier ones.
        /// </summary>
        public void DrawEffect(Graphics g, int ofx, int ofy)
        {
            for (int i = effect_.Size() - 1;0 <= i; i--)
            {
                int[] data = (int[])effect_.ElementAt(i);
                switch (data[0])
                {
                    case EFF_TYPE_SEB:	// seb
                    {
                        int pos = 1;
                        int seb = pos++;
                        int x = pos++;
                        int y = pos++;
                        int frame = pos++;
                        // When MyConfig.sebScaleDraw_ is set, only a plain SEB entry has its own x
                        // and y doubled; the offset and the positions of moving entries are not
                        // scaled.
                        int scale = cfg.MyConfig.sebScaleDraw_ ? 2 : 1;
                        apdat_.DrawEffect(g, data[x] * scale + ofx, data[y] * scale + ofy, data[seb], data[frame]);
                        break;
                    }

                    case EFF_TYPE_STOP_MOVE:	// STOP_MOVE
                    {
                        int pos = 1;
                        int seb = pos++;
                        int sebFrame = pos++;
                        int moveFrame = pos++;
                        int startX = pos++;
                        int startY = pos++;
                        int endX = pos++;
                        int endY = pos++;
                        pos++;
                        pos++;
                        int waitIndex = pos++;
                        // Position eases from start to end over moveFrame steps using the move
                        // counter at index 10, with 80 as the final Easing argument; the frame at
                        // index 2 stays fixed.
                        int moveX = Graph.Easing(data[startX], data[endX], data[moveFrame], data[waitIndex], 80);
                        int moveY = Graph.Easing(data[startY], data[endY], data[moveFrame], data[waitIndex], 80);
                        apdat_.DrawEffect(g, moveX + ofx,moveY + ofy,data[seb], data[sebFrame]);
                        break;
                    }

                    case EFF_TYPE_SEB_MOVE: 	// SEB_MOVE
                    {
                        int pos = 1;
                        int seb = pos++;
                        int moveFrame = pos++;
                        int startX = pos++;
                        int startY = pos++;
                        int endX = pos++;
                        int endY = pos++;
                        int waitIndex = pos++;
                        int sebFrameIndex = pos++;
                        int moveX = Graph.Easing(data[startX], data[endX], data[moveFrame], data[waitIndex], 80);
                        int moveY = Graph.Easing(data[startY], data[endY], data[moveFrame], data[waitIndex], 80);
                        apdat_.DrawEffect(g, moveX + ofx, moveY + ofy, data[seb], data[sebFrameIndex]);
                        break;
                    }

                    case EFF_TYPE_BEZIER:	// BEZIER
                    {
                        int pos = 1;
                        int seb = pos++;
                        int moveFrame = pos++;
                        int startX = pos++;
                        int startY = pos++;
                        int powX = pos++;
                        int powY = pos++;
                        int endX = pos++;
                        int endY = pos++;
                        int waitIndex = pos++;
                        int sebFrameIndex = pos++;
                        // Integer division scales the counter. moveFrame 16 gives 256 per step, so
                        // a counter of 16 passes 4096 to Graph.Bezier. moveFrame 3 gives 1365 and
                        // tops out at 4095 when the counter reaches 3.
                        int moveRate = 4096 / data[moveFrame];
                        int[] p = Graph.Bezier(data[startX], data[startY], data[powX], data[powY], data[endX], data[endY], moveRate * data[waitIndex], null);
                        apdat_.DrawEffect(g, p[0] + ofx, p[1] + ofy, data[seb], data[sebFrameIndex]);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the target and user fields, then the queued commands and the live entries, each
        /// as a count followed by their int arrays; Load reads them in the same order. scriptData_
        /// is not written, so a loaded instance resumes play but cannot PushScript again unless
        /// scriptData_ is set separately.
        /// </summary>
        public void Save(OutputStream os)
        {
            StreamUtil.WriteFloat(os, x_);
            StreamUtil.WriteFloat(os, y_);
            StreamUtil.WriteFloat(os, z_);
            StreamUtil.WriteBoolean(os, hitTiming_);
            StreamUtil.WriteInt(os, hitType_);
            StreamUtil.WriteInt(os, hitIndex_);
            StreamUtil.WriteInt(os, userType_);
            StreamUtil.WriteInt(os, userIndex_);
            StreamUtil.WriteInt(os, userSkillID_);
            StreamUtil.WriteFloat(os, userX_);
            StreamUtil.WriteFloat(os, userY_);
            StreamUtil.WriteFloat(os, userZ_);

            StreamUtil.WriteInt(os, script_.Size());
            for (int i = 0; i < script_.Size(); i++)
            {
                ext.util.Lib.WriteIntArray(os, (int[])script_.ElementAt(i));
            }

            StreamUtil.WriteInt(os, effect_.Size());
            for (int i = 0; i < effect_.Size(); i++)
            {
                ext.util.Lib.WriteIntArray(os, (int[])effect_.ElementAt(i));
            }
        }

        /// <summary>
        /// Restores the state written by Save and replaces both lists, so an effect resumes with
        /// its counters where they were. apdat_ must already be set.
        /// </summary>
        public void Load(InputStream stream)
        {
            // When apdat_.save_.ints[15] is 1, the six float fields are read with
            // ReadFloat_iOS_OLD. Every other field is read the same way in both cases.
            if (apdat_.save_.ints[15] == 1)
            {
                x_ = StreamUtil.ReadFloat_iOS_OLD(stream);
                y_ = StreamUtil.ReadFloat_iOS_OLD(stream);
                z_ = StreamUtil.ReadFloat_iOS_OLD(stream);
            }
            else
            {
                x_ = StreamUtil.ReadFloat(stream);
                y_ = StreamUtil.ReadFloat(stream);
                z_ = StreamUtil.ReadFloat(stream);
            }
            hitTiming_ = StreamUtil.ReadBoolean(stream);
            hitType_ = StreamUtil.ReadInt(stream);
            hitIndex_ = StreamUtil.ReadInt(stream);
            userType_ = StreamUtil.ReadInt(stream);
            userIndex_ = StreamUtil.ReadInt(stream);
            userSkillID_ = StreamUtil.ReadInt(stream);
            if (apdat_.save_.ints[15] == 1)
            {
                userX_ = StreamUtil.ReadFloat_iOS_OLD(stream);
                userY_ = StreamUtil.ReadFloat_iOS_OLD(stream);
                userZ_ = StreamUtil.ReadFloat_iOS_OLD(stream);
            }
            else
            {
                userX_ = StreamUtil.ReadFloat(stream);
                userY_ = StreamUtil.ReadFloat(stream);
                userZ_ = StreamUtil.ReadFloat(stream);
            }

            int size = StreamUtil.ReadInt(stream);
            script_ = new Vector();
            for (int i = 0; i < size; i++)
            {
                script_.AddElement(ext.util.Lib.ReadIntArray(stream));
            }

            size = StreamUtil.ReadInt(stream);
            effect_ = new Vector();
            for (int i = 0; i < size; i++)
            {
                effect_.AddElement(ext.util.Lib.ReadIntArray(stream));
            }
        }

        /// <summary>
        /// Shared AppData, assigned only by UnPack.
        /// </summary>
        static AppData apdat_ = null;
	}
}
