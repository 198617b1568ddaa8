using System;
using data;
using main;
using java.io;
using java.lang;
using java.util;
using kairo.unity.ui;
using kairo.unity.util;

namespace game
{
	/// <summary>
	/// One unit in a battle (BattleForm): a party member (force 0) or an enemy (force 1) around
	/// its data.Enemy model. It holds the battle values (HP, MP, stat changes, ailments, aura),
	/// plays its own queue of commands (script_) frame by frame and carries out its turn.
	///
	/// Params: 0 HP, 1 MP, 2 attack, 3 defence, 4 speed. Ailments (bodyStateErrTime_, turns
	/// left): 0 poison, 1 sleep, 2 paralysis, 3 confusion. Motions are resEnemy_ animation
	/// numbers: 0 battle stance, 1 attack, 3 leave, 4 skill, 5 hurt, 6 down, 7 dodge, 9 enter,
	/// 11 startled, 12 recover, 37 net.
	/// </summary>
	public class Fighter
	{
		private static AppData apdat_ = null;

		/// <summary>Battle input commands: {label, {menu icon frame}}: attack, skill, defend.</summary>
		public static object[][] command_ = new object[][]
		{
			new object[] { JString.New("こうげき"), new int[] { 3 } },
			new object[] { JString.New("とくぎ"), new int[] { 4 } },
			new object[] { JString.New("ぼうぎょ"), new int[] { 5 } },
		};

		/// <summary>Frame counter for the ailment wave drawn on fighters.</summary>
		public static int stateErrWaveFrame_;

		public const int PARAM_HP = 0;
		public const int PARAM_MP = 1;
		public const int PARAM_ATK = 2;
		public const int PARAM_DEF = 3;
		public const int PARAM_SPD = 4;
		public const int PARAM_END = 5;

		public const int STATE_ERR_POISON = 0;
		public const int STATE_ERR_SLEEP = 1;
		public const int STATE_ERR_PARALYSIS = 2;
		public const int STATE_ERR_CONFUSION = 3;
		public const int STATE_ERR_END = 4;

		public const int MOTION_STAND = 0;
		public const int MOTION_ATTACK = 1;
		public const int MOTION_LEAVE = 3;
		public const int MOTION_SKILL = 4;
		public const int MOTION_DAMAGE = 5;
		public const int MOTION_DOWN = 6;
		public const int MOTION_DODGE = 7;
		public const int MOTION_NET = 37;

		public const int AURA_MAX = 100;
		public const int AURA_TIME = 3;

		// Script command codes (the first cell of each int[] in script_).
		private const int SCR_WAIT = 0;
		private const int SCR_PLAY_MOTION = 1;
		private const int SCR_MOTION_TO_MOTION = 2;
		private const int SCR_DAMAGE = 3;
		private const int SCR_HEAL = 4;
		private const int SCR_HEAL_MP = 5;
		private const int SCR_REVIVE = 6;
		private const int SCR_ANTI_STATE_ERR = 7;
		private const int SCR_STATE_ERR = 8;
		private const int SCR_STATE_UP = 9;
		private const int SCR_STATE_ALL_HEAL = 10;
		private const int SCR_AURA_UP = 11;
		private const int SCR_EMOTION = 12;
		private const int SCR_MOVE_X = 13;
		private const int SCR_CAPTURE = 14;
		private const int SCR_ESCAPE = 15;

		private static readonly string[] stateErrNames_ = { "毒", "眠り", "麻痺", "混乱" };

		private form.BattleForm form_;

		/// <summary>0 party, 1 enemy.</summary>
		public int forceType_;

		/// <summary>Letter after an enemy's name ('A'..), 0 for none.</summary>
		private int numbar_;

		private Vector[] force_ = new Vector[2];

		public data.Enemy model_;

		public float x_;
		public float y_;
		/// <summary>Depth for sorting: enemies stand at 42, the party at 0.</summary>
		public float z_;

		public int motion_ = MOTION_STAND;
		private int frame_;

		public Vector script_ = new Vector();

		private int[] nowParam_ = new int[2];
		private int[] upParam_ = new int[PARAM_END];

		public int[] bodyStateErrTime_ = new int[STATE_ERR_END];

		public int auraValue_;
		public int auraTime_;

		/// <summary>0 while guarding this turn, 1 otherwise.</summary>
		public int defence_ = 1;

		/// <summary>Becomes 0 once an enemy has run off; BattleForm then removes it.</summary>
		public int escapeFlag_ = 1;

		public int mainCommand_;
		public int subCommand_;
		public int commandTarget_;

		public bool inputCommand_;
		/// <summary>0 no input running, 1 another member is choosing, 2 this member is chosen.</summary>
		public int inputFocusChar_;

		public int oldForceID_;

		/// <summary>0 once the fighter has stood in the battle, 1 while only on the bench.</summary>
		public int enterBattle_ = 1;

		public int actionStep_;
		public bool actNoneDecide_;
		public bool itemUseActNone_;
		public bool poisonDamageCheck_;

		public int throwItemIndex_ = -1;
		public float throwItemX_;
		public float throwItemY_;
		public float throwItemZ_;
		public int throwItemEatRatio_ = 100;

		/// <summary>Slot of this fighter in its force, set every Updata.</summary>
		private int index_;

		private int emotion_ = -1;
		private int emotionTime_;

		/// <summary>Turn action: kind (0 attack, 1 skill, 2 guard, 3 escape), skill id, target force.</summary>
		private int actKind_;
		private int actSkill_ = -1;
		private int actForce_;
		private int[] actTargets_ = new int[0];

		/// <summary>Caught by a capture item; no longer drawn while it waits to leave the force.</summary>
		private bool captured_;

		public Fighter()
		{
			if (apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}
		}

		/// <summary>numbar is the letter of a repeated enemy ('A'..) or 0 for none.</summary>
		public Fighter(int forceType, data.Enemy model, int numbar, form.BattleForm form)
		{
			if (apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}
			forceType_ = forceType;
			model_ = model;
			numbar_ = numbar;
			form_ = form;
			oldForceID_ = model.GetForceID();
			int hpMax = GetMaxParam(PARAM_HP);
			int mpMax = GetMaxParam(PARAM_MP);
			if (forceType == 0)
			{
				// The party keeps its wounds and aura between battles.
				nowParam_[PARAM_HP] = Math.Min(model.battleHP_, hpMax);
				nowParam_[PARAM_MP] = Math.Min(model.battleMP_, mpMax);
				auraValue_ = Math.Min(model.battleAura_, AURA_MAX);
			}
			else
			{
				nowParam_[PARAM_HP] = hpMax;
				nowParam_[PARAM_MP] = mpMax;
			}
		}

		public override string ToString()
		{
			return "Fighter:" + forceType_ + "," + (model_ != null ? model_.name_ : "-") + ",hp=" + nowParam_[PARAM_HP]
				+ ",mp=" + nowParam_[PARAM_MP] + ",step=" + actionStep_ + ",scr=" + script_.Size();
		}

		public void SetForce(Vector force0, Vector force1)
		{
			force_[0] = force0;
			force_[1] = force1;
		}

		public string GetName()
		{
			if (numbar_ == 0)
			{
				return model_.name_;
			}
			return model_.name_ + (char)numbar_;
		}

		public bool IsDead()
		{
			return nowParam_[PARAM_HP] <= 0;
		}

		// ---------------------------------------------------------------- params

		/// <summary>Max HP and MP from the model; attack, defence and speed before changes.</summary>
		public int GetMaxParam(int type)
		{
			if (type == PARAM_HP)
			{
				return model_.GetParam(data.Enemy.PARAM_HP_MAX);
			}
			if (type == PARAM_MP)
			{
				return model_.GetParam(data.Enemy.PARAM_MP_MAX);
			}
			int param = 0;
			int personality = -1;
			if (type == PARAM_ATK)
			{
				param = model_.GetParam(data.Enemy.PARAM_ATK_MAX);
				personality = data.Enemy.PERSONALITY_ADD_ATK;
			}
			else if (type == PARAM_DEF)
			{
				param = model_.GetParam(data.Enemy.PARAM_DEF_MAX);
				personality = data.Enemy.PERSONALITY_ADD_DEF;
			}
			else if (type == PARAM_SPD)
			{
				param = model_.GetParam(data.Enemy.PARAM_SPD_MAX);
				personality = data.Enemy.PERSONALITY_ADD_SPD;
			}
			int ratio = model_.GetPersonalityRatio(personality);
			if (0 < ratio)
			{
				param = param * ratio / 100;
			}
			return param;
		}

		/// <summary>Current HP and MP; attack, defence and speed with this battle's changes, at least 1.</summary>
		public int GetNowParam(int type)
		{
			if (type == PARAM_HP || type == PARAM_MP)
			{
				return nowParam_[type];
			}
			int param = GetMaxParam(type) + upParam_[type];
			return param < 1 ? 1 : param;
		}

		public void SetNowParam(int type, int value)
		{
			if (type == PARAM_HP || type == PARAM_MP)
			{
				nowParam_[type] = (int)AppData.Clamp(value, 0, GetMaxParam(type));
				return;
			}
			upParam_[type] = value - GetMaxParam(type);
		}

		/// <summary>Current value in percent of the max, 0 when the max is 0.</summary>
		public int GetParamRatio(int type)
		{
			int max = GetMaxParam(type);
			if (max <= 0)
			{
				return 0;
			}
			return GetNowParam(type) * 100 / max;
		}

		// ---------------------------------------------------------------- ailments and aura

		public bool BodyStateCheck(int type)
		{
			return 0 < bodyStateErrTime_[type];
		}

		/// <summary>False while asleep or paralysed (or down).</summary>
		public bool ActCheck()
		{
			if (IsDead())
			{
				return false;
			}
			return !BodyStateCheck(STATE_ERR_SLEEP) && !BodyStateCheck(STATE_ERR_PARALYSIS);
		}

		/// <summary>Why the fighter cannot act this turn.</summary>
		public string GetActErrStr()
		{
			if (BodyStateCheck(STATE_ERR_SLEEP))
			{
				return Language.LT("<0>は眠っている", GetName());
			}
			if (BodyStateCheck(STATE_ERR_PARALYSIS))
			{
				return Language.LT("<0>はしびれて動けない", GetName());
			}
			return Language.LT("<0>は動けない", GetName());
		}

		/// <summary>Message when an ailment wears off: 1 sleep, 2 paralysis, 3 confusion, 4 poison.</summary>
		public string GetActErrReturnStr(int type)
		{
			if (type == 1)
			{
				return Language.LT("<0>は目をさました", GetName());
			}
			if (type == 2)
			{
				return Language.LT("<0>のしびれがとれた", GetName());
			}
			if (type == 3)
			{
				return Language.LT("<0>は正気にもどった", GetName());
			}
			return Language.LT("<0>の毒が消えた", GetName());
		}

		/// <summary>Names of the current ailments, e.g. "毒 麻痺"; short gives one letter each.</summary>
		public string GetActErrAllName(bool shortName)
		{
			string str = string.Empty;
			for (int i = 0; i < bodyStateErrTime_.Length; i++)
			{
				if (!BodyStateCheck(i))
				{
					continue;
				}
				string name = stateErrNames_[i];
				if (shortName)
				{
					name = name.Substring(0, 1);
				}
				str = (str.Length == 0) ? name : str + " " + name;
			}
			return str;
		}

		/// <summary>The gauge is full and no aura burst is running.</summary>
		public bool IsAuraMax()
		{
			return AURA_MAX <= auraValue_ && auraTime_ <= 0;
		}

		public bool IsAuraTime()
		{
			return 0 < auraTime_;
		}

		/// <summary>Spends a full gauge on a burst of AURA_TIME turns.</summary>
		public bool StartAuraTime()
		{
			if (!IsAuraMax())
			{
				return false;
			}
			auraValue_ = 0;
			auraTime_ = AURA_TIME;
			return true;
		}

		/// <summary>Counts a running burst down by one turn.</summary>
		public void SubAuraTime()
		{
			if (0 < auraTime_)
			{
				auraTime_--;
			}
		}

		public void AddStartAuraTelop()
		{
			form_.AddTelop(string.Empty);
			form_.AddTelop(Language.LT("<0>のオーラが爆発した!", GetName()));
		}

		/// <summary>During an aura burst a normal attack hits every enemy.</summary>
		public bool IsAllAttack()
		{
			return IsAuraTime();
		}

		/// <summary>Raises the gauge; the personality may scale the gain.</summary>
		private void AddAura(int add)
		{
			if (forceType_ != 0 || IsAuraTime() || add <= 0)
			{
				return;
			}
			int ratio = model_.GetPersonalityRatio(data.Enemy.PERSONALITY_ADD_AURA);
			if (0 < ratio)
			{
				add = add * ratio / 100;
			}
			auraValue_ = Math.Min(AURA_MAX, auraValue_ + add);
		}

		/// <summary>Aura gain from the model's definition {when hit, when attacking}, else 10 and 5.</summary>
		private int GetAuraGain(int kind)
		{
			int[] def = model_.auraDef_;
			if (def != null && kind < def.Length)
			{
				return def[kind];
			}
			return kind == 0 ? 10 : 5;
		}

		/// <summary>
		/// Damage to target: attack against half the defence plus power, scaled by the attribute
		/// match (weak 150%, resisted 50%), less the target's equipment guard for that attribute,
		/// halved when the target guards, 150% during an aura burst, then ±10%; at least 1.
		/// </summary>
		public int GetDamage(Fighter target, int power, int attribute)
		{
			int atk = GetNowParam(PARAM_ATK);
			int def = target.GetNowParam(PARAM_DEF);
			int damage = atk - def / 2 + power;
			int check = target.model_.CheckAttribute(attribute);
			if (check == 1)
			{
				damage = damage * 150 / 100;
			}
			else if (check == 2)
			{
				damage = damage * 50 / 100;
			}
			damage -= target.model_.SubAttackAttribute(attribute);
			if (target.defence_ == 0)
			{
				damage /= 2;
			}
			if (IsAuraTime())
			{
				damage = damage * 150 / 100;
			}
			damage = damage * AppData.GetRand(90, 110) / 100;
			return damage < 1 ? 1 : damage;
		}

		// ---------------------------------------------------------------- script commands

		private void AddScript(int[] command)
		{
			script_.AddElement(command);
		}

		public void AddCommandWait(int frame)
		{
			AddScript(new int[] { SCR_WAIT, frame });
		}

		/// <summary>Plays a motion once, then returns to the stance.</summary>
		public void AddCommandPlayMotion(int motion)
		{
			AddScript(new int[] { SCR_PLAY_MOTION, motion, 0 });
		}

		/// <summary>Plays motion once and then keeps next.</summary>
		public void AddCommandMotionToMotion(int motion, int next)
		{
			AddScript(new int[] { SCR_MOTION_TO_MOTION, motion, next, 0 });
		}

		/// <summary>type is the number style: 0 normal, 2 poison, 3 forced, 4 weak point, 5 resisted.</summary>
		public void AddCommandDamage(int damage, int type)
		{
			AddScript(new int[] { SCR_DAMAGE, damage, type, 1 });
		}

		private void AddCommandDamage(int damage, int type, bool critical)
		{
			AddScript(new int[] { SCR_DAMAGE, damage, type, critical ? 0 : 1 });
		}

		public void AddCommandHeal(int point)
		{
			AddScript(new int[] { SCR_HEAL, point });
		}

		public void AddCommandHealMP(int point)
		{
			AddScript(new int[] { SCR_HEAL_MP, point });
		}

		/// <summary>Brings a downed fighter back with percent of its max HP.</summary>
		public void AddCommandRevive(int percent)
		{
			AddScript(new int[] { SCR_REVIVE, percent });
		}

		public void AddCommandAntiStateErr(int type)
		{
			AddScript(new int[] { SCR_ANTI_STATE_ERR, type });
		}

		public void AddCommandStateErr(int type, int turn)
		{
			AddScript(new int[] { SCR_STATE_ERR, type, turn });
		}

		/// <summary>Changes param (2 attack, 3 defence, 4 speed) by value for this battle.</summary>
		public void AddCommandStateUp(int param, int value)
		{
			AddScript(new int[] { SCR_STATE_UP, param, value });
		}

		public void AddCommandStateAllHeal()
		{
			AddScript(new int[] { SCR_STATE_ALL_HEAL });
		}

		public void AddCommandAuraUp(int value)
		{
			AddScript(new int[] { SCR_AURA_UP, value });
		}

		/// <summary>Shows balloon emotion over the fighter for frame frames.</summary>
		public void AddCommandEmotion(int emotion, int frame)
		{
			AddScript(new int[] { SCR_EMOTION, emotion, frame });
		}

		/// <summary>Walks to x over frame frames.</summary>
		public void AddCommandMoveX(int x, int frame)
		{
			AddScript(new int[] { SCR_MOVE_X, x, frame, 0, 0 });
		}

		/// <summary>
		/// Called on the enemy a capture item is thrown at: party member thrower throws item,
		/// the enemy eats it and is caught or not. type is kept for the record (0 thrown).
		/// </summary>
		public void AddCommandCapture(int item, int type, int thrower)
		{
			// {code, item, type, thrower, step, counter}
			AddScript(new int[] { SCR_CAPTURE, item, type, thrower, 0, 0 });
		}

		private void AddCommandEscape()
		{
			AddScript(new int[] { SCR_ESCAPE, 0 });
		}

		// ---------------------------------------------------------------- per-frame update

		private Seb GetSeb(int motion)
		{
			return apdat_.resEnemy_.seb[motion];
		}

		public int[][] GetSprite()
		{
			return GetSeb(motion_).GetSprites(frame_);
		}

		private void SetMotion(int motion)
		{
			if (motion_ != motion)
			{
				frame_ = 0;
			}
			motion_ = motion;
		}

		/// <summary>Advances the running one-shot motion; true on its last frame.</summary>
		private bool StepMotion()
		{
			int max = GetSeb(motion_).GetMaxFrame();
			if (max <= frame_ + 1)
			{
				return true;
			}
			frame_++;
			return false;
		}

		/// <summary>
		/// One frame: animation, a thrown item, the emotion balloon and the head of the script.
		/// index is the fighter's slot; cancel (select held) speeds waits up.
		/// </summary>
		public void Updata(int index, bool cancel)
		{
			index_ = index;
			if (0 < emotionTime_)
			{
				emotionTime_--;
			}
			if (script_.Size() <= 0)
			{
				// Stance loops while idle.
				int max = GetSeb(motion_).GetMaxFrame();
				frame_ = (max <= 0) ? 0 : (frame_ + 1) % max;
				return;
			}
			int[] work = (int[])script_.FirstElement();
			if (Script(work, cancel) && 0 < script_.Size() && script_.FirstElement() == work)
			{
				script_.RemoveElementAt(0);
			}
		}

		/// <summary>Runs one script command for a frame; true when it is finished.</summary>
		private bool Script(int[] work, bool cancel)
		{
			switch (work[0])
			{
				case SCR_WAIT:
					work[1] -= cancel ? 2 : 1;
					return work[1] <= 0;
				case SCR_PLAY_MOTION:
					if (work[2] == 0)
					{
						SetMotion(work[1]);
						work[2] = 1;
						return false;
					}
					if (StepMotion())
					{
						SetMotion(IsDead() ? MOTION_DOWN : MOTION_STAND);
						return true;
					}
					return false;
				case SCR_MOTION_TO_MOTION:
					if (work[3] == 0)
					{
						SetMotion(work[1]);
						work[3] = 1;
						return false;
					}
					if (StepMotion())
					{
						SetMotion(work[2]);
						return true;
					}
					return false;
				case SCR_DAMAGE:
					Damage(work[1], work[2], work[3]);
					return true;
				case SCR_HEAL:
					if (!IsDead())
					{
						int before = nowParam_[PARAM_HP];
						SetNowParam(PARAM_HP, before + work[1]);
						form_.AddEffDamageNum(1, nowParam_[PARAM_HP] - before, (sbyte)1, (int)x_, (int)y_ - 30);
						form_.AddTelop(Language.LT("<0>のHPが<1>回復した", GetName() + "\t" + (nowParam_[PARAM_HP] - before)));
					}
					return true;
				case SCR_HEAL_MP:
					if (!IsDead())
					{
						int before = nowParam_[PARAM_MP];
						SetNowParam(PARAM_MP, before + work[1]);
						form_.AddTelop(Language.LT("<0>のMPが<1>回復した", GetName() + "\t" + (nowParam_[PARAM_MP] - before)));
					}
					return true;
				case SCR_REVIVE:
					if (IsDead())
					{
						int percent = (int)AppData.Clamp(work[1], 1, 100);
						SetNowParam(PARAM_HP, Math.Max(1, GetMaxParam(PARAM_HP) * percent / 100));
						SetMotion(MOTION_STAND);
						form_.AddTelop(Language.LT("<0>は大ケガから復帰した", GetName()));
					}
					return true;
				case SCR_ANTI_STATE_ERR:
					if (AppData.CheckLength(bodyStateErrTime_, work[1]) && BodyStateCheck(work[1]))
					{
						bodyStateErrTime_[work[1]] = 0;
						form_.AddTelop(GetActErrReturnStr(work[1] == STATE_ERR_POISON ? 4 : work[1]));
					}
					return true;
				case SCR_STATE_ERR:
					if (!IsDead() && AppData.CheckLength(bodyStateErrTime_, work[1]))
					{
						int turn = Math.Max(1, work[2]);
						bodyStateErrTime_[work[1]] = Math.Max(bodyStateErrTime_[work[1]], turn);
						form_.AddTelop(Language.LT("<0>は<1>状態になった", GetName() + "\t" + stateErrNames_[work[1]]));
					}
					return true;
				case SCR_STATE_UP:
					if (!IsDead() && PARAM_ATK <= work[1] && work[1] < PARAM_END)
					{
						upParam_[work[1]] += work[2];
						string name = data.Enemy.GetParamName(work[1], false);
						form_.AddTelop(Language.LT(0 <= work[2] ? "<0>の<1>が上がった" : "<0>の<1>が下がった", GetName() + "\t" + name));
					}
					return true;
				case SCR_STATE_ALL_HEAL:
					for (int i = 0; i < bodyStateErrTime_.Length; i++)
					{
						bodyStateErrTime_[i] = 0;
					}
					form_.AddTelop(Language.LT("<0>の状態異常がなおった", GetName()));
					return true;
				case SCR_AURA_UP:
					if (!IsDead())
					{
						auraValue_ = Math.Min(AURA_MAX, auraValue_ + Math.Max(0, work[1]));
						form_.AddTelop(Language.LT("<0>のオーラが高まった", GetName()));
					}
					return true;
				case SCR_EMOTION:
					emotion_ = work[1];
					emotionTime_ = work[2];
					return true;
				case SCR_MOVE_X:
					// {code, x, frames, counter, startX}
					if (work[3] == 0)
					{
						work[4] = (int)x_;
					}
					work[3]++;
					if (work[2] <= work[3])
					{
						x_ = work[1];
						return true;
					}
					x_ = work[4] + (work[1] - work[4]) * work[3] / work[2];
					return false;
				case SCR_CAPTURE:
					return ProCapture(work);
				case SCR_ESCAPE:
					if (work[1] == 0)
					{
						SetMotion(MOTION_LEAVE);
						work[1] = 1;
						return false;
					}
					// Moving frames (marker -99) walk the enemy off to the right.
					if (GetSprite()[0][1] == -99)
					{
						x_ += 10;
						y_ -= 5;
					}
					if (StepMotion())
					{
						escapeFlag_ = 0;
						return true;
					}
					return false;
			}
			return true;
		}

		/// <summary>Applies damage: number, flash, aura gain, and the fall when HP runs out.</summary>
		private void Damage(int damage, int type, int critical)
		{
			if (IsDead() || damage <= 0)
			{
				return;
			}
			nowParam_[PARAM_HP] -= damage;
			if (nowParam_[PARAM_HP] < 0)
			{
				nowParam_[PARAM_HP] = 0;
			}
			// Sleep ends when hit.
			bodyStateErrTime_[STATE_ERR_SLEEP] = 0;
			model_.SetFlash(true);
			form_.AddEffDamageNum(type, damage, (sbyte)critical, (int)x_, (int)y_ - 30);
			AddAura(GetAuraGain(0));
			if (!IsDead())
			{
				AddCommandPlayMotion(MOTION_DAMAGE);
				return;
			}
			SetMotion(MOTION_DOWN);
			auraTime_ = 0;
			for (int i = 0; i < bodyStateErrTime_.Length; i++)
			{
				bodyStateErrTime_[i] = 0;
			}
			if (0 < model_.deadWord_.Length)
			{
				form_.AddTelop(model_.deadWord_);
			}
			if (forceType_ == 1)
			{
				form_.AddTelop(Language.LT("<0>をたおした!", GetName()));
				form_.totalExp_ += model_.battleGetExp_ * Math.Max(1, model_.Lv_);
				DropCasket();
			}
			else
			{
				auraValue_ = 0;
				form_.AddTelop(Language.LT("<0>はたおれた…", GetName()));
			}
		}

		/// <summary>
		/// In an area search a fallen enemy may leave a casket: one entry of its casket_ list is
		/// drawn and kept when its rate roll succeeds; the reward is reserved for the search end.
		/// </summary>
		private void DropCasket()
		{
			int[][] casket = model_.casket_;
			if (casket == null || casket.Length <= 0 || form_.course_ == null || form_.course_.GetArea() == null)
			{
				return;
			}
			int[] row = casket[AppData.GetRandInt(casket.Length)];
			if (row.Length < 3 || row[0] < AppData.GetRandInt(100 + 1))
			{
				return;
			}
			int[] info = data.Course.GetInfo(row);
			if (info == null)
			{
				return;
			}
			apdat_.player_.AddReserveCasket(Player.CASKET_TYPE_RED, info);
			form_.AddEffectGetCasket((int)x_, (int)y_, (int)z_ - 1, 10);
		}

		/// <summary>
		/// Capture steps: 0 the thrower throws, 1 the item flies (20 frames), 2 the enemy eats it
		/// (10 frames), 3 the net and the roll, 4 the result message. The chance is the item's
		/// capture value scaled by the enemy's capture ratio, raised as its HP falls, and halved
		/// for an item of another attribute.
		/// </summary>
		private bool ProCapture(int[] work)
		{
			const int ITEM = 1, THROWER = 3, STEP = 4, COUNT = 5;
			const int FLY = 20, EAT = 10;
			data.Consumables item = apdat_.consList_[work[ITEM]];
			Fighter thrower = null;
			if (force_[0] != null && AppData.CheckLength(force_[0], work[THROWER]))
			{
				thrower = (Fighter)force_[0].ElementAt(work[THROWER]);
			}
			if (work[STEP] == 0)
			{
				if (thrower != null)
				{
					thrower.AddCommandPlayMotion(MOTION_ATTACK);
					throwItemX_ = thrower.x_;
					throwItemY_ = thrower.y_ - 30;
					throwItemZ_ = thrower.z_;
				}
				else
				{
					throwItemX_ = x_ - 80;
					throwItemY_ = y_ - 30;
					throwItemZ_ = 0;
				}
				throwItemIndex_ = item.id_;
				throwItemEatRatio_ = 100;
				work[STEP] = 1;
				work[COUNT] = 0;
				return false;
			}
			if (work[STEP] == 1)
			{
				work[COUNT]++;
				float sx = (thrower != null) ? thrower.x_ : x_ - 80;
				float sy = (thrower != null) ? thrower.y_ - 30 : y_ - 30;
				float sz = (thrower != null) ? thrower.z_ : 0;
				int t = work[COUNT];
				throwItemX_ = sx + (x_ - sx) * t / FLY;
				// A throw arc 40 pixels high at its middle.
				throwItemY_ = sy + (y_ - 20 - sy) * t / FLY - 40 * 4 * t * (FLY - t) / (FLY * FLY);
				throwItemZ_ = sz + (z_ - 1 - sz) * t / FLY;
				if (FLY <= t)
				{
					work[STEP] = 2;
					work[COUNT] = 0;
				}
				return false;
			}
			if (work[STEP] == 2)
			{
				work[COUNT]++;
				throwItemEatRatio_ = 100 - 100 * work[COUNT] / EAT;
				if (EAT <= work[COUNT])
				{
					throwItemIndex_ = -1;
					throwItemEatRatio_ = 100;
					SetMotion(MOTION_NET);
					work[STEP] = 3;
					work[COUNT] = 0;
				}
				return false;
			}
			if (work[STEP] == 3)
			{
				if (!StepMotion())
				{
					return false;
				}
				int rate = item.GetEffectNum() * Math.Max(1, model_.captureRatio_) / 100;
				rate += (100 - GetParamRatio(PARAM_HP)) / 2;
				if (item.captureType_ != model_.attribute_)
				{
					rate /= 2;
				}
				bool caught = !IsDead() && AppData.GetRandInt(100 + 1) <= rate;
				if (caught)
				{
					captured_ = true;
					form_.captureBox_.AddElement(this);
					form_.AddEffectPopEnemy(forceType_, model_.id_, MOTION_STAND, (int)x_, (int)y_, (int)z_);
					form_.AddTelop(Language.LT("<0>をつかまえた!", GetName()));
				}
				else
				{
					SetMotion(MOTION_STAND);
					form_.AddTelop(Language.LT("<0>をつかまえられなかった", GetName()));
				}
				work[STEP] = 4;
				return false;
			}
			return true;
		}

		// ---------------------------------------------------------------- turn

		private Vector GetOpponentForce()
		{
			return force_[1 - forceType_];
		}

		/// <summary>A living fighter of force, from index on and wrapping; -1 when none lives.</summary>
		private static int GetLiveIndex(Vector force, int index)
		{
			int size = force.Size();
			for (int i = 0; i < size; i++)
			{
				int k = ((index < 0 ? 0 : index) + i) % size;
				if (!((Fighter)force.ElementAt(k)).IsDead())
				{
					return k;
				}
			}
			return -1;
		}

		private static int GetRandomLive(Vector force)
		{
			if (force.Size() <= 0)
			{
				return -1;
			}
			return GetLiveIndex(force, AppData.GetRandInt(force.Size()));
		}

		/// <summary>Every living slot of force.</summary>
		private static int[] GetAllLive(Vector force)
		{
			int num = 0;
			for (int i = 0; i < force.Size(); i++)
			{
				if (!((Fighter)force.ElementAt(i)).IsDead())
				{
					num++;
				}
			}
			int[] list = new int[num];
			num = 0;
			for (int i = 0; i < force.Size(); i++)
			{
				if (!((Fighter)force.ElementAt(i)).IsDead())
				{
					list[num++] = i;
				}
			}
			return list;
		}

		private data.Skill GetOwnSkill(int index)
		{
			Vector list = model_.GetSkillIndex();
			if (!AppData.CheckLength(list, index))
			{
				return null;
			}
			return apdat_.skillList_[((int[])list.ElementAt(index))[0]];
		}

		/// <summary>
		/// Chooses this turn's action into actKind_/actSkill_/actForce_/actTargets_. The party
		/// follows its input; enemies follow their AI. Confusion may turn the attack on anyone.
		/// </summary>
		private void DecideAction()
		{
			actKind_ = 0;
			actSkill_ = -1;
			actForce_ = 1 - forceType_;
			actTargets_ = new int[0];
			if (forceType_ == 0)
			{
				if (mainCommand_ == 2)
				{
					actKind_ = 2;
				}
				else if (mainCommand_ == 1)
				{
					data.Skill skill = GetOwnSkill(subCommand_);
					if (skill != null && skill.useMP_ <= nowParam_[PARAM_MP])
					{
						actKind_ = 1;
						actSkill_ = skill.id_;
						actForce_ = (skill.GetTargetType() == 0) ? 1 : 0;
						Vector tf = force_[actForce_];
						if (skill.range_ == Skill.RANGE_ALL)
						{
							actTargets_ = (skill.type_ == Skill.TYPE_REVIVE) ? GetAllSlots(tf) : GetAllLive(tf);
						}
						else
						{
							int t = (skill.type_ == Skill.TYPE_REVIVE) ? commandTarget_ : GetLiveIndex(tf, commandTarget_);
							actTargets_ = (t < 0 || tf.Size() <= t) ? new int[0] : new int[] { t };
						}
					}
				}
				if (actKind_ == 0)
				{
					Vector tf = GetOpponentForce();
					if (IsAllAttack())
					{
						actTargets_ = GetAllLive(tf);
					}
					else
					{
						int t = GetLiveIndex(tf, subCommand_);
						actTargets_ = (t < 0) ? new int[0] : new int[] { t };
					}
				}
			}
			else
			{
				DecideEnemyAction();
			}
			// Confusion: half the time the attack goes to a random fighter on either side.
			if (actKind_ != 2 && BodyStateCheck(STATE_ERR_CONFUSION) && AppData.GetRandInt(100) < 50)
			{
				actKind_ = 0;
				actSkill_ = -1;
				actForce_ = AppData.GetRandInt(2);
				int t = GetRandomLive(force_[actForce_]);
				actTargets_ = (t < 0) ? new int[0] : new int[] { t };
			}
		}

		private static int[] GetAllSlots(Vector force)
		{
			int[] list = new int[force.Size()];
			for (int i = 0; i < list.Length; i++)
			{
				list[i] = i;
			}
			return list;
		}

		/// <summary>
		/// Enemy AI. A badly hurt enemy of an ordinary group (eventGroup_ 1) may run. Otherwise it uses a skill it
		/// has MP for, more often the higher its AI type, else it attacks a random party member.
		/// Helping skills go to the ally worst off.
		/// </summary>
		private void DecideEnemyAction()
		{
			if (form_.group_ != null && form_.group_.eventGroup_ == 1 && GetParamRatio(PARAM_HP) <= 20 && AppData.GetRandInt(100) < 10)
			{
				actKind_ = 3;
				return;
			}
			Vector skills = new Vector();
			Vector list = model_.GetSkillIndex();
			for (int i = 0; list != null && i < list.Size(); i++)
			{
				data.Skill s = apdat_.skillList_[((int[])list.ElementAt(i))[0]];
				if (s.useMP_ <= nowParam_[PARAM_MP])
				{
					skills.AddElement(s);
				}
			}
			int skillRate = (int)AppData.Clamp(25 + model_.AIType_ * 25, 0, 75);
			if (0 < skills.Size() && AppData.GetRandInt(100) < skillRate)
			{
				data.Skill skill = (data.Skill)skills.ElementAt(AppData.GetRandInt(skills.Size()));
				actKind_ = 1;
				actSkill_ = skill.id_;
				if (skill.GetTargetType() == 0)
				{
					actForce_ = 0;
				}
				else
				{
					actForce_ = 1;
				}
				Vector tf = force_[actForce_];
				if (skill.range_ == Skill.RANGE_ALL)
				{
					actTargets_ = GetAllLive(tf);
				}
				else if (actForce_ == 1)
				{
					int worst = -1;
					for (int i = 0; i < tf.Size(); i++)
					{
						Fighter f = (Fighter)tf.ElementAt(i);
						if (f.IsDead())
						{
							continue;
						}
						if (worst == -1 || f.GetParamRatio(PARAM_HP) < ((Fighter)tf.ElementAt(worst)).GetParamRatio(PARAM_HP))
						{
							worst = i;
						}
					}
					actTargets_ = (worst < 0) ? new int[0] : new int[] { worst };
				}
				else
				{
					int t = GetRandomLive(tf);
					actTargets_ = (t < 0) ? new int[0] : new int[] { t };
				}
				if (0 < actTargets_.Length)
				{
					return;
				}
			}
			actKind_ = 0;
			actSkill_ = -1;
			actForce_ = 0;
			int target = GetRandomLive(force_[0]);
			actTargets_ = (target < 0) ? new int[0] : new int[] { target };
		}

		/// <summary>
		/// Carries out this fighter's turn, a step per call; true once it is over. Steps: 0 choose
		/// and announce, 1 wait for the motion and start the effects, 2 wait for the effects and
		/// land normal attacks, 3 wait for the targets' reactions.
		/// </summary>
		public bool Action()
		{
			if (actionStep_ == 0)
			{
				if (IsDead() || escapeFlag_ == 0)
				{
					return true;
				}
				if (actNoneDecide_)
				{
					// The message stays up for a moment before the turn moves on.
					form_.AddTelop(GetActErrStr());
					AddCommandWait(20);
					actTargets_ = new int[0];
					actionStep_ = 3;
					return false;
				}
				if (forceType_ == 0 && itemUseActNone_)
				{
					return true;
				}
				DecideAction();
				if (actKind_ == 2)
				{
					defence_ = 0;
					form_.AddTelop(Language.LT("<0>は身を守っている", GetName()));
					AddCommandWait(20);
					actTargets_ = new int[0];
					actionStep_ = 3;
					return false;
				}
				if (actKind_ == 3)
				{
					form_.AddTelop(Language.LT("<0>は逃げだした", GetName()));
					AddCommandEscape();
					actionStep_ = 3;
					actTargets_ = new int[0];
					return false;
				}
				if (actTargets_.Length <= 0)
				{
					return true;
				}
				if (actKind_ == 1)
				{
					data.Skill skill = apdat_.skillList_[actSkill_];
					nowParam_[PARAM_MP] -= skill.useMP_;
					form_.AddTelop(Language.LT("<0>は<1>をつかった!", GetName() + "\t" + skill.name_));
					AddCommandPlayMotion(MOTION_SKILL);
				}
				else
				{
					form_.AddTelop(Language.LT("<0>のこうげき!", GetName()));
					AddCommandPlayMotion(MOTION_ATTACK);
				}
				actionStep_ = 1;
				return false;
			}
			if (actionStep_ == 1)
			{
				if (0 < script_.Size())
				{
					return false;
				}
				StartEffects();
				actionStep_ = 2;
				return false;
			}
			if (actionStep_ == 2)
			{
				if (HasOwnEffect())
				{
					return false;
				}
				if (actKind_ == 0)
				{
					LandAttack();
				}
				AddAura(GetAuraGain(1));
				// Lets the result messages be read before the next turn clears them.
				AddCommandWait(15);
				actionStep_ = 3;
				return false;
			}
			// Step 3: the turn ends when this fighter and its targets are still.
			if (0 < script_.Size())
			{
				return false;
			}
			for (int i = 0; i < actTargets_.Length; i++)
			{
				Vector tf = force_[actForce_];
				if (AppData.CheckLength(tf, actTargets_[i]) && 0 < ((Fighter)tf.ElementAt(actTargets_[i])).script_.Size())
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Puts one effect per target into the form's list, staggered 10 frames apart. A skill's
		/// effect carries the skill so BattleForm applies it when the effect ends; an attack's
		/// effect (the model's hit effect) only carries this fighter as its user.
		/// </summary>
		private void StartEffects()
		{
			Vector tf = force_[actForce_];
			for (int i = 0; i < actTargets_.Length; i++)
			{
				if (!AppData.CheckLength(tf, actTargets_[i]))
				{
					continue;
				}
				Fighter target = (Fighter)tf.ElementAt(actTargets_[i]);
				data.SkillEffect effect;
				if (actKind_ == 1)
				{
					effect = apdat_.skillList_[actSkill_].GetEffectCopy();
				}
				else
				{
					effect = apdat_.skillEffectList_[model_.GetHitEffectSkl()].GetCopy();
				}
				effect.PushScript();
				if (0 < i)
				{
					effect.InsertCommandWait(i * 10);
				}
				effect.SetTarget(actForce_, actTargets_[i], target.x_, target.y_, target.z_ - 1f);
				if (actKind_ == 1)
				{
					effect.SetUserInfo(forceType_, index_, actSkill_, x_, y_, z_);
				}
				else
				{
					effect.userType_ = forceType_;
					effect.userIndex_ = index_;
					effect.userX_ = x_;
					effect.userY_ = y_;
					effect.userZ_ = z_;
				}
				form_.skillEffect_.AddElement(effect);
			}
		}

		private bool HasOwnEffect()
		{
			Vector list = form_.skillEffect_;
			for (int i = 0; i < list.Size(); i++)
			{
				data.SkillEffect e = (data.SkillEffect)list.ElementAt(i);
				if (e.userType_ == forceType_ && e.userIndex_ == index_)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Lands a normal attack on each living target: it may be dodged (faster targets dodge
		/// more), may be critical (1 in 16, 150%), and uses the weapon's attribute.
		/// </summary>
		private void LandAttack()
		{
			Vector tf = force_[actForce_];
			int attribute = model_.GetAttackAttribute();
			for (int i = 0; i < actTargets_.Length; i++)
			{
				if (!AppData.CheckLength(tf, actTargets_[i]))
				{
					continue;
				}
				Fighter target = (Fighter)tf.ElementAt(actTargets_[i]);
				if (target.IsDead())
				{
					continue;
				}
				int dodge = (int)AppData.Clamp(5 + (target.GetNowParam(PARAM_SPD) - GetNowParam(PARAM_SPD)) / 4, 2, 25);
				if (target.ActCheck() && AppData.GetRandInt(100) < dodge)
				{
					target.AddCommandPlayMotion(MOTION_DODGE);
					form_.AddTelop(Language.LT("<0>はすばやくよけた!", target.GetName()));
					continue;
				}
				int damage = GetDamage(target, 0, attribute);
				bool critical = AppData.GetRandInt(16) == 0;
				if (critical)
				{
					damage = damage * 150 / 100;
					form_.AddTelop(0 < model_.criticalWord_.Length ? model_.criticalWord_ : "かいしんの一撃!");
				}
				int check = target.model_.CheckAttribute(attribute);
				int type = (check == 1) ? 4 : (check == 2) ? 5 : 0;
				target.AddCommandDamage(damage, type, critical);
			}
		}

		// ---------------------------------------------------------------- drawing

		/// <summary>
		/// Draws the fighter with its feet (x_,y_) moved by ofx,ofy, the model's sprites being
		/// placed around the feet. A member not being chosen while another is (inputFocusChar_ 1)
		/// is drawn faint.
		/// </summary>
		public void Draw(Graphics g, int ofx, int ofy, bool shadow)
		{
			if (captured_)
			{
				return;
			}
			int scale = data.Enemy.scaleDraw_ ? 2 : 1;
			int x = (int)x_ + ofx;
			int y = (int)y_ + ofy;
			bool faint = inputFocusChar_ == 1;
			if (faint)
			{
				g.SetRenderMode(1, 160, 95);
			}
			try
			{
				model_.Draw(g, x, y, 0, motion_, frame_, shadow, true);
			}
			finally
			{
				if (faint)
				{
					g.SetRenderMode();
				}
			}
			if (0 < emotionTime_ && 0 <= emotion_)
			{
				apdat_.DrawBalloon(g, emotion_, (int)x_ + ofx, (int)y_ + ofy - 60 * scale);
			}
		}

		// ---------------------------------------------------------------- save

		/// <summary>Load reads the same fields in the same order.</summary>
		public void Save(OutputStream os)
		{
			StreamUtil.WriteInt(os, forceType_);
			StreamUtil.WriteInt(os, numbar_);
			StreamUtil.WriteFloat(os, x_);
			StreamUtil.WriteFloat(os, y_);
			StreamUtil.WriteFloat(os, z_);
			StreamUtil.WriteInt(os, motion_);
			StreamUtil.WriteInt(os, frame_);
			ext.util.Lib.WriteIntArray(os, nowParam_);
			ext.util.Lib.WriteIntArray(os, upParam_);
			ext.util.Lib.WriteIntArray(os, bodyStateErrTime_);
			StreamUtil.WriteInt(os, auraValue_);
			StreamUtil.WriteInt(os, auraTime_);
			StreamUtil.WriteInt(os, defence_);
			StreamUtil.WriteInt(os, escapeFlag_);
			StreamUtil.WriteInt(os, mainCommand_);
			StreamUtil.WriteInt(os, subCommand_);
			StreamUtil.WriteInt(os, commandTarget_);
			StreamUtil.WriteInt(os, oldForceID_);
			StreamUtil.WriteInt(os, enterBattle_);
			StreamUtil.WriteInt(os, actionStep_);
			StreamUtil.WriteBoolean(os, actNoneDecide_);
			StreamUtil.WriteBoolean(os, itemUseActNone_);
			StreamUtil.WriteBoolean(os, poisonDamageCheck_);
			StreamUtil.WriteInt(os, actKind_);
			StreamUtil.WriteInt(os, actSkill_);
			StreamUtil.WriteInt(os, actForce_);
			ext.util.Lib.WriteIntArray(os, actTargets_);
			StreamUtil.WriteInt(os, throwItemIndex_);
			StreamUtil.WriteInt(os, script_.Size());
			for (int i = 0; i < script_.Size(); i++)
			{
				ext.util.Lib.WriteIntArray(os, (int[])script_.ElementAt(i));
			}
			StreamUtil.WriteInt(os, model_.boxID_);
			model_.BoxSave(os);
		}

		/// <summary>
		/// A party member is linked back to the same model in the player's enemyBox_ (by boxID_),
		/// so growth after the battle lands on the real companion.
		/// </summary>
		public void Load(InputStream stream, form.BattleForm form)
		{
			form_ = form;
			forceType_ = StreamUtil.ReadInt(stream);
			numbar_ = StreamUtil.ReadInt(stream);
			x_ = StreamUtil.ReadFloat(stream);
			y_ = StreamUtil.ReadFloat(stream);
			z_ = StreamUtil.ReadFloat(stream);
			motion_ = StreamUtil.ReadInt(stream);
			frame_ = StreamUtil.ReadInt(stream);
			nowParam_ = ext.util.Lib.ReadIntArray(stream);
			upParam_ = ext.util.Lib.ReadIntArray(stream);
			bodyStateErrTime_ = ext.util.Lib.ReadIntArray(stream);
			auraValue_ = StreamUtil.ReadInt(stream);
			auraTime_ = StreamUtil.ReadInt(stream);
			defence_ = StreamUtil.ReadInt(stream);
			escapeFlag_ = StreamUtil.ReadInt(stream);
			mainCommand_ = StreamUtil.ReadInt(stream);
			subCommand_ = StreamUtil.ReadInt(stream);
			commandTarget_ = StreamUtil.ReadInt(stream);
			oldForceID_ = StreamUtil.ReadInt(stream);
			enterBattle_ = StreamUtil.ReadInt(stream);
			actionStep_ = StreamUtil.ReadInt(stream);
			actNoneDecide_ = StreamUtil.ReadBoolean(stream);
			itemUseActNone_ = StreamUtil.ReadBoolean(stream);
			poisonDamageCheck_ = StreamUtil.ReadBoolean(stream);
			actKind_ = StreamUtil.ReadInt(stream);
			actSkill_ = StreamUtil.ReadInt(stream);
			actForce_ = StreamUtil.ReadInt(stream);
			actTargets_ = ext.util.Lib.ReadIntArray(stream);
			throwItemIndex_ = StreamUtil.ReadInt(stream);
			int num = StreamUtil.ReadInt(stream);
			script_ = new Vector();
			for (int i = 0; i < num; i++)
			{
				script_.AddElement(ext.util.Lib.ReadIntArray(stream));
			}
			int boxID = StreamUtil.ReadInt(stream);
			data.Enemy model = new data.Enemy();
			model.BoxLoad(stream);
			model_ = model;
			if (forceType_ == 0 && apdat_.player_ != null)
			{
				Vector box = apdat_.player_.enemyBox_;
				for (int i = 0; i < box.Size(); i++)
				{
					data.Enemy e = (data.Enemy)box.ElementAt(i);
					if (e.boxID_ == boxID && e.id_ == model.id_)
					{
						model_ = e;
						break;
					}
				}
			}
			// The forces are set again by the form's fighters list.
			force_[0] = form.force_[0];
			force_[1] = form.force_[1];
		}

		/// <summary>Drops the battle references once the battle is over.</summary>
		public void Dispose()
		{
			script_.RemoveAllElements();
			throwItemIndex_ = -1;
			force_[0] = null;
			force_[1] = null;
			form_ = null;
		}
	}
}
