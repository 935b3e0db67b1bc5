/*
 * Names the integer positions of music and sound-effect clips, so callers can pass a readable
 * constant instead of a bare index. Music and effects are numbered separately from zero, so one
 * value means different sounds depending on whether playBGM or playSE receives it.
 */
using UnityEngine;

public class SoundList
{
	/// <summary>
	/// The requested music clip is later looked up as bgm[path], so each value must be below that
	/// array's length. The scene handling passes 4, the value of BGM_HOME_02.
	/// </summary>
	public const int BGM_DISTANT_VIEW = 0;
	public const int BGM_HOME = 1;
	public const int BGM_BATTLE_01 = 2;
	public const int BGM_BATTLE_02 = 3;
	public const int BGM_HOME_02 = 4;

	/// <summary>
	/// After the settings checks pass, playSEInternal reads a per-effect counter whose keys run
	/// from 0 to the effect clip count minus one. A value past that range throws
	/// KeyNotFoundException rather than being ignored.
	/// </summary>
	public const int SE_BATTLE_VICTORY = 0;
	public const int SE_BATTLE_DEFEAT = 1;
	public const int SE_LEVEL_UP = 2;
	public const int SE_BATTLE_START = 3;
	public const int SE_EVENT_CUT_SCENE_JINGLE = 4;
	public const int SE_UNKNOWN_1 = 5;
	public const int SE_UNKNOWN_2 = 6;
	/// <summary>
	/// Equals the number of constants, 0 through 5, declared above it.
	/// </summary>
	private const int JINGLE_NUM = 6;
	/// <summary>
	/// Public numbering resumes at 7, which keeps the effect values contiguous from 0 through 72.
	/// </summary>
	public const int SE_AREA_UNLOCK = 7;
	public const int SE_SKILL_CLOAK = 8;
	public const int SE_SKILL_SHIELD = 9;
	public const int SE_SKILL_STUNSHOT = 10;
	public const int SE_SKILL_OVERCHARGE = 11;
	public const int SE_SKILL_FIVE_SHOT_SET = 12;
	public const int SE_SKILL_FIVE_SHOT_FIRE = 13;
	public const int SE_SKILL_DOUBLE_DAMAGE = 14;
	public const int SE_SKILL_FOCUS_FIRE = 15;
	public const int SE_SKILL_ONE_SHOT = 16;
	public const int SE_SKILL_HEAL = 17;
	public const int SE_SKILL_FLARE = 18;
	public const int SE_DRONE_04_ATTACK = 19;
	public const int SE_DRONE_03_ATTACK = 20;
	public const int SE_DRONE_01_ATTACK = 21;
	public const int SE_DRONE_05_ATTACK = 22;
	public const int SE_DRONE_06_ATTACK = 23;
	public const int SE_STUNNED = 24;
	public const int SE_RECEIVE_DAMAGE_1 = 25;
	public const int SE_RECEIVE_DAMAGE_2 = 26;
	public const int SE_WARP_OUT = 27;
	public const int SE_WARP_IN_DRONE = 28;
	public const int SE_WARP_IN_CAPITAL = 29;
	public const int SE_STRUCTURE_DESTROYED_1 = 30;
	public const int SE_STRUCTURE_DESTROYED_2 = 31;
	public const int SE_UI_BUTTON_TAP = 32;
	public const int SE_UI_POP_UP_OPEN = 33;
	public const int SE_UI_POP_UP_CLOSE = 34;
	public const int SE_SET_WARP_IN_POINT = 35;
	public const int SE_COLLECT_RESOURCE_3 = 36;
	public const int SE_COLLECT_RESOURCE_1 = 37;
	public const int SE_COLLECT_RESOURCE_2 = 38;
	public const int SE_COLLECT_RESOURCE_4 = 39;
	public const int SE_CONSTRUCTION_COMPLETE = 40;
	public const int SE_CONSTRUCTION_BEGIN = 41;
	public const int SE_RESEARCH_BEGIN = 42;
	public const int SE_UI_CONSTRUCTION_BEGIN = 43;
	public const int SE_CAPITAL_SELECT = 44;
	public const int SE_ENERGY_CORE_TAP = 45;
	public const int SE_CAPITAL_DESELECT = 46;
	public const int SE_CAPITAL_UPGRADE = 47;
	public const int SE_CARRIER_DESELECT = 48;
	public const int SE_CAPITAL_01_ATTACK = 49;
	public const int SE_CAPITAL_02_ATTACK = 50;
	public const int SE_CAPITAL_03_ATTACK = 51;
	public const int SE_CAPITAL_04_ATTACK = 52;
	public const int SE_DRONE_02_ATTACK = 53;
	public const int SE_GATLING_ATTACK_2 = 54;
	public const int SE_GATLING_ATTACK_1 = 55;
	public const int SE_CANNON_ATTACK = 56;
	public const int SE_WAVE_ATTACK = 57;
	public const int SE_BEAM_WARM_UP = 58;
	public const int SE_BEAM_ATTACK = 59;
	public const int SE_RAIL_ATTACK = 60;
	public const int SE_MORTOR_ATTACK_1 = 61;
	public const int SE_MORTOR_ATTACK_2 = 62;
	public const int SE_MORTOR_ATTACK_3 = 63;
	public const int SE_MINE_DESTROY = 64;
	public const int SE_MINE_MOVE = 65;
	public const int SE_MINE_1_EXPLODE = 66;
	public const int SE_MINE_2_EXPLODE = 67;
	public const int SE_MINE_3_EXPLODE = 68;
	public const int SE_DRONES_DEPLOY = 69;
	public const int SE_CARRIER_ATTACK_1 = 70;
	public const int SE_CARRIER_ATTACK_2 = 71;
	/// <summary>
	/// This is the highest value, so the effect array needs at least 73 clips for every constant
	/// here to be playable.
	/// </summary>
	public const int SE66 = 72;
}
