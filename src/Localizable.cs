using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;

using SimpleJSON;


//
// Localize and Language syste
//
public class Localizable : MonoBehaviour
{
	public const string JSON_DATA_PATH = "other/text/Localize";
	
	//==========================================================
	//messages
	//==========================================================

	// Guild War
	public const string MSG_MORE_RESOURCES = "MSG_MORE_RESOURCES";
	public const string MSG_MORE_RESOURCES_TO_ATTACK = "MSG_MORE_RESOURCES_TO_ATTACK";
	public const string MSG_MORE_RESOURCES_TO_DISPATCH = "MSG_MORE_RESOURCES_TO_DISPATCH";
	public const string MSG_MORE_DIAMONDS = "MSG_MORE_DIAMONDS";
	public const string MSG_MAX_BUILT = "MSG_MAX_BUILT";
	public const string MSG_UPGRADE_TO_LEVEL = "MSG_UPGRADE_TO_LEVEL";
	public const string MSG_UPGRADE_TO_LEVEL_UNLOCK = "MSG_UPGRADE_TO_LEVEL_UNLOCK";
	public const string MSG_IS_BUILDING = "MSG_IS_BUILDING";
	public const string MSG_CANT_BUILD_HERE = "MSG_CANT_BUILD_HERE";
	public const string MSG_MAX_LEVEL_REACHED = "MSG_MAX_LEVEL_REACHED";
	public const string MSG_MAX_STORAGE_REACHED = "MSG_MAX_STORAGE_REACHED";
	public const string MSG_TITLE_REINFORCE_ALL_DRONES = "MSG_TITLE_REINFORCE_ALL_DRONES"; //Confirm Recovery Of All Drones
	public const string MSG_REINFORCE_ALL_DRONES = "MSG_REINFORCE_ALL_DRONES"; //Recover All Drones
	public const string MSG_TITLE_CANCEL_BUILD = "MSG_TITLE_CANCEL_BUILD"; //Confirm Construction Cancel
	public const string MSG_HALF_REFUNDED = "MSG_HALF_REFUNDED"; //In case of refunding the construction of the building, the resource will be refunded for half of the upgrade.
	public const string MSG_LEVEL_UP_FIRST = "MSG_LEVEL_UP_FIRST";
	public const string MSG_LEVEL_UP_SC_FIRST = "MSG_LEVEL_UP_SC_FIRST"; //You must upgrade your Star Command to level XX to build this building.
	public const string MSG_LEVEL_UP_SB_FIRST = "MSG_LEVEL_UP_SB_FIRST"; //You must upgrade Star Base to level XX to construct this building.
	public const string MSG_LEVEL_UP_SB_FOR_USE = "MSG_LEVEL_UP_SB_FOR_USE"; //You must upgrade Star Base to level XX in order to use this capital ship.
	public const string MSG_LEVEL_UP_CS_FIRST = "MSG_LEVEL_UP_CS_FIRST"; //You must upgrade your Capital Ship to Level Up in order to proceed.
	public const string MSG_TITLE_SELL_SHIP = "MSG_TITLE_SELL_SHIP"; //Capital Ship sale confirmation
	public const string MSG_SELL_SHIP = "MSG_SELL_SHIP"; //Are you sure you want to sell Capital Ship %%%? Only one Capital Ship can be acquired.
	public const string MSG_LOCKED_CAPITALSHIP = "MSG_LOCKED_CAPITALSHIP";
	public const string MSG_FIND_ALLIANCE_HALL = "MSG_FIND_ALLIANCE_HALL";
	public const string MSG_SELECT_DRONES_FIRST = "MSG_SELECT_DRONES_FIRST";
	public const string MSG_WARP_IN_FIRST = "MSG_WARP_IN_FIRST";
	public const string MSG_TAP_INSIDE_TO_WARP_IN = "MSG_TAP_INSIDE_TO_WARP_IN";
	public const string MSG_TAP_INSIDE_TO_MOVE = "MSG_TAP_INSIDE_TO_MOVE";
	public const string MSG_NO_ENEMY_FOUND = "MSG_NO_ENEMY_FOUND";
	public const string MSG_ENEMY_LOGGEDIN = "MSG_ENEMY_LOGGEDIN";
	public const string MSG_ENEMY_BEING_ATTACKED = "MSG_ENEMY_BEING_ATTACKED";
	public const string MSG_TITLE_DISPATCH_CONFIRMATION = "MSG_TITLE_DISPATCH_CONFIRMATION"; //Dispatch confirmation
	public const string MSG_DISPATCH_CONFIRMATION = "MSG_DISPATCH_CONFIRMATION"; //The selected force will be deployed to the selected coordinates (%%%,%%%). Do you want to continue?
	public const string MSG_TITLE_DISPATCH_FOUND = "MSG_TITLE_DISPATCH_FOUND"; //Enemy found
	public const string MSG_DISPATCH_FOUND = "MSG_DISPATCH_FOUND"; //%%% has been found and dispatch will deal damage for you. To watch the battle, click [Spy].
	public const string MSG_BEFORE_MAINTENANCE_BATTLE = "MSG_BEFORE_MAINTENANCE_BATTLE"; //Defender or Attacker is waiting for system maintenance. Please wait for a while.
	public const string MSG_REPLAY_DENIED = "MSG_REPLAY_DENIED"; //You have nothing to spy at the moment.
	public const string MSG_TITLE_ALLIANCE_KICKOUT_CONFIRMATION = "MSG_TITLE_ALLIANCE_KICKOUT_CONFIRMATION"; //Are you sure you want to Kick Out the user from the alliance?
	public const string MSG_ALLIANCE_KICKOUT_CONFIRMATION = "MSG_ALLIANCE_KICKOUT_CONFIRMATION"; //"%%%" will be removed from the Alliance. The Alliance Membership must be the same as before, but voting cannot be done. The %%% day, timer list, supporter, and guild war badge will be initialized.
	public const string MSG_TITLE_ALLIANCE_PROMOTION_CONFIRMATION = "MSG_TITLE_ALLIANCE_PROMOTION_CONFIRMATION"; //Are you sure you want to Appoint Vice Leader?
	public const string MSG_ALLIANCE_PROMOTION_CONFIRMATION = "MSG_ALLIANCE_PROMOTION_CONFIRMATION"; //After %%% has been Appointed Vice Leader, no changes are permitted for %%%. Do you want to Appoint %%% as Vice Leader?
	public const string MSG_TITLE_ALLIANCE_DEMOTION_CONFIRMATION = "MSG_TITLE_ALLIANCE_DEMOTION_CONFIRMATION"; //Do you want to Remove Vice Leader status?
	public const string MSG_ALLIANCE_DEMOTION_CONFIRMATION = "MSG_ALLIANCE_DEMOTION_CONFIRMATION"; //%%% will no longer be the Vice Leader of the Alliance. Do you want to Remove Vice Leader status for %%%?
	//websocket close
	public const string MSG_WS_CLOSE_ABNOMAL = "MSG_WS_CLOSE_ABNOMAL"; //Connection switch due to non-attack
	public const string MSG_WS_CLOSE_ABNOMAL_TITLE = "MSG_WS_CLOSE_ABNOMAL_TITLE"; //Connection error
	public const string MSG_WS_CLOSE_ATTACKED = "MSG_WS_CLOSE_ATTACKED"; //Disconnected due dispatch attack.
	public const string MSG_WS_CLOSE_ATTACKED_TIME = "MSG_WS_CLOSE_ATTACKED_TIME"; //Diconnected due dispatch attack. Reconnection will be available %%% later.
	public const string MSG_WS_CLOSE_ATTACKED_TITLE = "MSG_WS_CLOSE_ATTACKED_TITLE"; //Disconnected
	public const string MSG_WS_CLOSE_AUTHERROR = "MSG_WS_CLOSE_AUTHERROR"; //Not-logined User Error
	public const string MSG_WS_CLOSE_AUTHERROR_TITLE = "MSG_WS_CLOSE_AUTHERROR_TITLE"; //Disconnected
	public const string MSG_WS_CLOSE_KICK = "MSG_WS_CLOSE_KICK"; //"Kicked off due to login to other device."
	public const string MSG_WS_CLOSE_KICK_TITLE = "MSG_WS_CLOSE_KICK_TITLE"; //Kicked off while maintaining connection.
	public const string MSG_WS_CLOSE_TIMEOUT = "MSG_WS_CLOSE_TIMEOUT"; //After inactivity over a certain time, the connection will be terminated and you may continue playing later  
    public const string MSG_WS_CLOSE_TIMEOUT_TITLE = "MSG_WS_CLOSE_TIMEOUT_TITLE"; //Disconnected
    public const string MSG_UNDER_MAINTENANCE = "MSG_UNDER_MAINTENANCE";
    public const string MSG_UNDER_MAINTENANCE_TITLE = "MSG_UNDER_MAINTENANCE_TITLE";
    public const string MSG_NEW_VERSION = "MSG_NEW_VERSION";
    public const string MSG_NEW_VERSION_TITLE = "MSG_NEW_VERSION_TITLE";
    public const string BUTTON_NEW_VERSION = "BUTTON_NEW_VERSION";
    
    //==========================================================
	//Diamonds window
	//==========================================================
	
	public const string DIAMONDS_INSTANT_TITLE = "DIAMONDS_INSTANT_TITLE";
	public const string DIAMONDS_INSTANT_MSG = "DIAMONDS_INSTANT_MSG";
	public const string DIAMONDS_INSTANT_BEFORE_BATTLE_TITLE = "DIAMONDS_INSTANT_BEFORE_BATTLE_TITLE";
	public const string DIAMONDS_NOT_ENOUGH_TITLE = "DIAMONDS_NOT_ENOUGH_TITLE";
	public const string DIAMONDS_NOT_ENOUGH_MSG = "DIAMONDS_NOT_ENOUGH_MSG";
	public const string DIAMONDS_ENOUGH_AND_BUSY_TITLE = "DIAMONDS_ENOUGH_AND_BUSY_TITLE";
	public const string DIAMONDS_ENOUGH_AND_BUSY_MSG = "DIAMONDS_ENOUGH_AND_BUSY_MSG";
	public const string DIAMONDS_SPEND_TITLE = "DIAMONDS_SPEND_TITLE";

	public const string DIAMONDS_NOT_ENOUGH_AND_BUSY_MSG = "DIAMONDS_NOT_ENOUGH_AND_BUSY_MSG";
	public const string DIAMONDS_NOT_ENOUGH_AND_NOT_BUSY_MSG = "DIAMONDS_NOT_ENOUGH_AND_NOT_BUSY_MSG";

	public const string DIAMONDS_NOT_ENOUGH_AND_RESEARCH_BUSY_MSG = "DIAMONDS_NOT_ENOUGH_AND_RESEARCH_BUSY_MSG";
	public const string DIAMONDS_INSTANT_RESEARCH_MSG = "DIAMONDS_INSTANT_RESEARCH_MSG";
	public const string DIAMONDS_INSTANT_RECOVERY_MSG = "DIAMONDS_INSTANT_RECOVERY_MSG";
	public const string DIAMONDS_INSTANT_RECOVERY_BEFORE_BATTLE_MSG = "DIAMONDS_INSTANT_RECOVERY_BEFORE_BATTLE_MSG";

	
	//==========================================================
	//Purchase Builders Window
	//==========================================================
	
	public const string PURCHASE_BUILDERS_TITLE = "PURCHASE_BUILDERS_TITLE";
	public const string PURCHASE_BUILDERS_MSG = "PURCHASE_BUILDERS_MSG";
	public const string PURCHASE_BUILDERS_MAX = "PURCHASE_BUILDERS_MAX";
	public const string PURCHASE_BUILDERS_NOT_ENOUGH = "PURCHASE_BUILDERS_NOT_ENOUGH";
	
	//==========================================================
	//Battle Window
	//==========================================================
	public const string NOT_ENOUGH_FOR_ATTACK_TITLE = "NOT_ENOUGH_FOR_ATTACK_TITLE";
	public const string NOT_ENOUGH_FOR_ATTACK_MSG = "NOT_ENOUGH_FOR_ATTACK_MSG";
	public const string NOT_ENOUGH_FOR_CLEAR_AREA_TITLE = "NOT_ENOUGH_FOR_CLEAR_AREA_TITLE";
	public const string NOT_ENOUGH_FOR_CLEAR_AREA_MSG = "NOT_ENOUGH_FOR_CLEAR_AREA_MSG";
	
	//==========================================================
	//Tutorial
	//==========================================================
	
	//1
	public const string TUTORIAL_GATTLING_MSG_1 =  "TUTORIAL_GATTLING_MSG_1"; //Drones are our soldiers and the power of our base.
	public const string TUTORIAL_GATTLING_MSG_2 =  "TUTORIAL_GATTLING_MSG_2"; //Gatling is the fundamental weapon of our base.

	//2
	public const string TUTORIAL_MORTAR_MSG_1 =  "TUTORIAL_MORTAR_MSG_1"; //Mortar can target more than 2 enemies at the same time.
	public const string TUTORIAL_MORTAR_MSG_2 =  "TUTORIAL_MORTAR_MSG_2"; //But unlike Gatling, it takes time to reload.
	public const string TUTORIAL_MORTAR_MSG_3 =  "TUTORIAL_MORTAR_MSG_3"; //That is why we constructed more Turrets to make up for its weakness.

	//3
	public const string TUTORIAL_DRONE_FACTORY_MSG_1 =  "TUTORIAL_DRONE_FACTORY_MSG_1"; //This is the Drone Factory where we assemble the Drones.
	public const string TUTORIAL_DRONE_FACTORY_MSG_2 =  "TUTORIAL_DRONE_FACTORY_MSG_2"; //I assume that we won't be attacked until we level up the Star Base...
	public const string TUTORIAL_DRONE_FACTORY_MSG_3 =  "TUTORIAL_DRONE_FACTORY_MSG_3"; //So we need to get more Drones and recover ourselves.

	//4
	public const string TUTORIAL_BEAM_MSG_1 =  "TUTORIAL_BEAM_MSG_1"; //Beam hits the enemy constantly as long as the target is in its range.
	public const string TUTORIAL_BEAM_MSG_2 =  "TUTORIAL_BEAM_MSG_2"; //I still have a hunch that our enemies will be attacking us soon...
	public const string TUTORIAL_BEAM_MSG_3 =  "TUTORIAL_BEAM_MSG_3"; //So we need to defend ourselves better, and quickly.

	//5
	public const string TUTORIAL_RAIL_MSG_1 =  "TUTORIAL_RAIL_MSG_1"; //Rail takes great amount of time to fire the ammos due to the high velocity.
	public const string TUTORIAL_RAIL_MSG_2 =  "TUTORIAL_RAIL_MSG_2"; //But if it hits the real target, the damage will also be afflicted on the enemies nearby.

	//6
	public const string TUTORIAL_LASER_MSG_1 =  "TUTORIAL_LASER_MSG_1"; //The charging time is a bit slow, but you can bring down the thickest armor with a shot.
	public const string TUTORIAL_LASER_MSG_2 =  "TUTORIAL_LASER_MSG_2"; //However, keep in mind that the laser will not be effective against small enemies...

	//7
	public const string TUTORIAL_ENEMY_SUPPORT_MSG_1 =  "TUTORIAL_ENEMY_SUPPORT_MSG_1"; //What!? I can't stop these Support Drone from fixing the enemies!
	public const string TUTORIAL_ENEMY_SUPPORT_MSG_2 =  "TUTORIAL_ENEMY_SUPPORT_MSG_2"; //We need to let in an anti-capital soon or else we won't survive...
	public const string TUTORIAL_ENEMY_SUPPORT_MSG_3 =  "TUTORIAL_ENEMY_SUPPORT_MSG_3"; //But I don't think we'll get to build one soon...

	//8
	public const string TUTORIAL_ROCKET_MSG_1 =  "TUTORIAL_ROCKET_MSG_1"; //Capital Ship?
	public const string TUTORIAL_HEAVY_MSG_1 =  "TUTORIAL_HEAVY_MSG_1"; //It seems like that Drones come held their captures in Capital Ships...
	public const string TUTORIAL_SAUCER_MSG_1 =  "TUTORIAL_SAUCER_MSG_1"; //We need a powerful Defense Weapon for them.
	public const string TUTORIAL_MINE_MSG_1 =  "TUTORIAL_MINE_MSG_1"; //We are very lucky.
	public const string TUTORIAL_MISSILE_MSG_1 =  "TUTORIAL_MISSILE_MSG_1"; //The Capital Ship will arrive in Carrier's range, if we immediately constructed Capital Ship Bay, there will be time to pay off the debt.

	//9
	public const string TUTORIAL_SHIP_SELECTION_MSG_1 =  "TUTORIAL_SHIP_SELECTION_MSG_1"; //Our ally has sent us a Capital Ship. This is a powerful ship with strong attacks and defenses.
	public const string TUTORIAL_SHIP_SELECTION_MSG_2 =  "TUTORIAL_SHIP_SELECTION_MSG_2"; //I will let you select a Capital Ship now. But now I can't decide. Please choose one that you think is good.
	public const string TUTORIAL_SHIP_SELECTION_MSG_3 =  "TUTORIAL_SHIP_SELECTION_MSG_3"; //I just sent them a list. Capital Ship will arrive in Carrier's range.
	public const string TUTORIAL_SHIP_SELECTION_MSG_3_2 =  "TUTORIAL_SHIP_SELECTION_MSG_3_2"; //I just sent them a list.
	public const string TUTORIAL_SHIP_SELECTION_MSG_4 =  "TUTORIAL_SHIP_SELECTION_MSG_4";//In the meantime, construct Star Base.
	public const string TUTORIAL_SHIP_SELECTION_MSG_5 =  "TUTORIAL_SHIP_SELECTION_MSG_5"; //Choose a Capital Ship and build the Capital Ship Bay.

	//10
	public const string TUTORIAL_DRONE_SELECTION_MSG_1 =  "TUTORIAL_DRONE_SELECTION_MSG_1"; //Capital Ship Bay is our support facility during battle.
	public const string TUTORIAL_DRONE_SELECTION_MSG_2 =  "TUTORIAL_DRONE_SELECTION_MSG_2"; //I just opened up the Drone Factory for the Drone duty. 
	public const string TUTORIAL_DRONE_SELECTION_MSG_2_2 =  "TUTORIAL_DRONE_SELECTION_MSG_2_2"; //I just opened up the Drone Factory.
	public const string TUTORIAL_DRONE_SELECTION_MSG_3 =  "TUTORIAL_DRONE_SELECTION_MSG_3"; //Attackers influenced by Capital Ship or Drones will be transferred to our base for troop assignment and battle.
	public const string TUTORIAL_DRONE_SELECTION_MSG_4 =  "TUTORIAL_DRONE_SELECTION_MSG_4"; //But the power of Drones will be greatly influenced by Star Base's Level.

	//11
	public const string TUTORIAL_FIRST_PVP_MSG_1 =  "TUTORIAL_FIRST_PVP_MSG_1"; //I have detected an enemy located in our area.
	public const string TUTORIAL_FIRST_PVP_MSG_2 =  "TUTORIAL_FIRST_PVP_MSG_2"; //During preparation time, you can charge up Energy Shield and Surprise Attack by consuming Attack Point.
	public const string TUTORIAL_FIRST_PVP_MSG_3 =  "TUTORIAL_FIRST_PVP_MSG_3"; //After preparation time, enemy's location will be analyzed for your troop assignment.

	//==========================================================
	//Structures
	//==========================================================
	
	public const string CATEGORY_NAME_CIVIC =  "CATEGORY_NAME_CIVIC";
	public const string CATEGORY_NAME_MILITARY =  "CATEGORY_NAME_MILITARY";
	public const string CATEGORY_NAME_DECORATIONS =  "CATEGORY_NAME_DECORATIONS";
	public const string CATEGORY_NAME_SHIELDS =  "CATEGORY_NAME_SHIELDS";
	public const string CATEGORY_NAME_RESOURCES =  "CATEGORY_NAME_RESOURCES";
	public const string STRUCTURE_NAME_STAR_COMMAND = "STRUCTURE_NAME_STAR_COMMAND";
	public const string STRUCTURE_NAME_REFINERY_METAL = "STRUCTURE_NAME_REFINERY_METAL";
	public const string STRUCTURE_NAME_REFINERY_CRYSTAL = "STRUCTURE_NAME_REFINERY_CRYSTAL";
	public const string STRUCTURE_NAME_STORAGE_METAL = "STRUCTURE_NAME_STORAGE_METAL";
	public const string STRUCTURE_NAME_STORAGE_CRYSTAL = "STRUCTURE_NAME_STORAGE_CRYSTAL";
	public const string STRUCTURE_NAME_STORAGE_ANTIMATTER = "STRUCTURE_NAME_STORAGE_ANTIMATTER";
	public const string STRUCTURE_NAME_RESEARCH_FACILITY = "STRUCTURE_NAME_RESEARCH_FACILITY";
	public const string STRUCTURE_NAME_DRONE_FACTORY = "STRUCTURE_NAME_DRONE_FACTORY";
	public const string STRUCTURE_NAME_CAPITAL_SHIP_BAY = "STRUCTURE_NAME_CAPITAL_SHIP_BAY";
	
	public const string STRUCTURE_NAME_TURRET_GATTLING = "STRUCTURE_NAME_TURRET_GATTLING";
	public const string STRUCTURE_NAME_TURRET_CANNON = "STRUCTURE_NAME_TURRET_CANNON";
	public const string STRUCTURE_NAME_TURRET_MORTOR = "STRUCTURE_NAME_TURRET_MORTOR";
	public const string STRUCTURE_NAME_TURRET_RAILGUN = "STRUCTURE_NAME_TURRET_RAILGUN";
	public const string STRUCTURE_NAME_TURRET_BEAM = "STRUCTURE_NAME_TURRET_BEAM";
	public const string STRUCTURE_NAME_TURRET_WAVE = "STRUCTURE_NAME_TURRET_WAVE";
	public const string STRUCTURE_NAME_TURRET_LASER = "STRUCTURE_NAME_TURRET_LASER";
	public const string STRUCTURE_NAME_TURRET_ANTI_CAPITAL = "STRUCTURE_NAME_TURRET_ANTI_CAPITAL";
	
	public const string STRUCTURE_NAME_MINE_SEEKER = "STRUCTURE_NAME_MINE_SEEKER";
	public const string STRUCTURE_NAME_MINE_ION = "STRUCTURE_NAME_MINE_ION";
	public const string STRUCTURE_NAME_MINE_BLAST = "STRUCTURE_NAME_MINE_BLAST";
	
	public const string STRUCTURE_NAME_DRONE_SOLDIER = "STRUCTURE_NAME_DRONE_SOLDIER";
	public const string STRUCTURE_NAME_DRONE_HEAVY = "STRUCTURE_NAME_DRONE_HEAVY";
	public const string STRUCTURE_NAME_DRONE_ROCKET = "STRUCTURE_NAME_DRONE_ROCKET";
	public const string STRUCTURE_NAME_DRONE_GOBLIN = "STRUCTURE_NAME_DRONE_GOBLIN";
	public const string STRUCTURE_NAME_DRONE_SCRAP = "STRUCTURE_NAME_DRONE_SCRAP";
	public const string STRUCTURE_NAME_DRONE_BUG = "STRUCTURE_NAME_DRONE_BUG";
	public const string STRUCTURE_NAME_DRONE_SAUCER = "STRUCTURE_NAME_DRONE_SAUCER";
	public const string STRUCTURE_NAME_DRONE_MINE = "STRUCTURE_NAME_DRONE_MINE";
	public const string STRUCTURE_NAME_DRONE_MISSILE = "STRUCTURE_NAME_DRONE_MISSILE";

	public const string STRUCTURE_NAME_CAPITAL_1 = "STRUCTURE_NAME_CAPITAL_1";
	public const string STRUCTURE_NAME_CAPITAL_2 = "STRUCTURE_NAME_CAPITAL_2";
	public const string STRUCTURE_NAME_CAPITAL_3 = "STRUCTURE_NAME_CAPITAL_3";
	public const string STRUCTURE_NAME_CAPITAL_4 = "STRUCTURE_NAME_CAPITAL_4";
	public const string STRUCTURE_NAME_CAPITAL_5 = "STRUCTURE_NAME_CAPITAL_5";
	public const string STRUCTURE_NAME_CARRIER_1 = "STRUCTURE_NAME_CARRIER_1";
	public const string STRUCTURE_NAME_CARRIER_2 = "STRUCTURE_NAME_CARRIER_2";
	public const string STRUCTURE_NAME_CARRIER_3 = "STRUCTURE_NAME_CARRIER_3";
	public const string STRUCTURE_NAME_CARRIER_4 = "STRUCTURE_NAME_CARRIER_4";
	public const string STRUCTURE_NAME_CARRIER_5 = "STRUCTURE_NAME_CARRIER_5";
	public const string STRUCTURE_NAME_ALLIANCE_HALL = "STRUCTURE_NAME_ALLIANCE_HALL";
	public const string STRUCTURE_NAME_SHIELD_PLATFORM = "STRUCTURE_NAME_SHIELD_PLATFORM";
	public const string STRUCTURE_NAME_NEUTRAL = "STRUCTURE_NAME_NEUTRAL";
	
	public const string STRUCTURE_NAME_TA_CORE = "STRUCTURE_NAME_TA_CORE";
	public const string STRUCTURE_NAME_TA_SHIELD_GENERATOR = "STRUCTURE_NAME_TA_SHIELD_GENERATOR";
	public const string STRUCTURE_NAME_TA_ENERGY_UNIT_S = "STRUCTURE_NAME_TA_ENERGY_TANK_1";
	public const string STRUCTURE_NAME_TA_ENERGY_UNIT_M = "STRUCTURE_NAME_TA_ENERGY_TANK_2";
	public const string STRUCTURE_NAME_TA_ENERGY_UNIT_L = "STRUCTURE_NAME_TA_ENERGY_TANK_3";
	
	public const string STRUCTURE_DESCRIPTION_CAPITAL_SHIP = "STRUCTURE_DESCRIPTION_CAPITAL_SHIP";
	public const string STRUCTURE_DESCRIPTION_REFINERY_METAL = "STRUCTURE_DESCRIPTION_REFINERY_METAL";
	public const string STRUCTURE_DESCRIPTION_REFINERY_CRYSTAL = "STRUCTURE_DESCRIPTION_REFINERY_CRYSTAL";
	public const string STRUCTURE_DESCRIPTION_STORAGE_METAL = "STRUCTURE_DESCRIPTION_STORAGE_METAL";
	public const string STRUCTURE_DESCRIPTION_STORAGE_CRYSTAL = "STRUCTURE_DESCRIPTION_STORAGE_CRYSTAL";
	public const string STRUCTURE_DESCRIPTION_STORAGE_ANTIMATTER = "STRUCTURE_DESCRIPTION_STORAGE_ANTIMATTER";
	public const string STRUCTURE_DESCRIPTION_RESEARCH_FACILITY = "STRUCTURE_DESCRIPTION_RESEARCH_FACILITY";
	public const string STRUCTURE_DESCRIPTION_DRONE_FACTORY = "STRUCTURE_DESCRIPTION_DRONE_FACTORY";
	public const string STRUCTURE_DESCRIPTION_CAPITAL_SHIP_BAY = "STRUCTURE_DESCRIPTION_CAPITAL_SHIP_BAY";
	
	public const string STRUCTURE_DESCRIPTION_TURRET_GATTLING = "STRUCTURE_DESCRIPTION_TURRET_GATTLING";
	public const string STRUCTURE_DESCRIPTION_TURRET_CANNON = "STRUCTURE_DESCRIPTION_TURRET_CANNON";
	public const string STRUCTURE_DESCRIPTION_TURRET_MORTOR = "STRUCTURE_DESCRIPTION_TURRET_MORTOR";
	public const string STRUCTURE_DESCRIPTION_TURRET_RAILGUN = "STRUCTURE_DESCRIPTION_TURRET_RAILGUN";
	public const string STRUCTURE_DESCRIPTION_TURRET_BEAM = "STRUCTURE_DESCRIPTION_TURRET_BEAM";
	public const string STRUCTURE_DESCRIPTION_TURRET_WAVE = "STRUCTURE_DESCRIPTION_TURRET_WAVE";
	public const string STRUCTURE_DESCRIPTION_TURRET_LASER = "STRUCTURE_DESCRIPTION_TURRET_LASER";
	public const string STRUCTURE_DESCRIPTION_TURRET_ANTI_CAPITAL = "STRUCTURE_DESCRIPTION_TURRET_ANTI_CAPITAL";
	
	public const string STRUCTURE_DESCRIPTION_MINE_SEEKER = "STRUCTURE_DESCRIPTION_MINE_SEEKER";
	public const string STRUCTURE_DESCRIPTION_MINE_ION = "STRUCTURE_DESCRIPTION_MINE_ION";
	public const string STRUCTURE_DESCRIPTION_MINE_BLAST = "STRUCTURE_DESCRIPTION_MINE_BLAST";

	public const string STRUCTURE_DESCRIPTION_CARRIER_1 = "STRUCTURE_DESCRIPTION_CARRIER_1";
	public const string STRUCTURE_DESCRIPTION_CARRIER_2 = "STRUCTURE_DESCRIPTION_CARRIER_2";
	public const string STRUCTURE_DESCRIPTION_CARRIER_3 = "STRUCTURE_DESCRIPTION_CARRIER_3";
	public const string STRUCTURE_DESCRIPTION_CARRIER_4 = "STRUCTURE_DESCRIPTION_CARRIER_4";
	public const string STRUCTURE_DESCRIPTION_CARRIER_5 = "STRUCTURE_DESCRIPTION_CARRIER_5";
	public const string STRUCTURE_DESCRIPTION_ALLIANCE_HALL = "STRUCTURE_DESCRIPTION_ALLIANCE_HALL";
	public const string STRUCTURE_DESCRIPTION_SHIELD_PLATFORM = "STRUCTURE_DESCRIPTION_SHIELD_PLATFORM";
	
	//==========================================================
	//Shop
	//==========================================================
	
	public const string SHOP_PILE_OF_DIAMONDS = "SHOP_PILE_OF_DIAMONDS";
	public const string SHOP_BAG_OF_DIAMONDS = "SHOP_BAG_OF_DIAMONDS";
	public const string SHOP_SACK_OF_DIAMONDS = "SHOP_SACK_OF_DIAMONDS";
	public const string SHOP_BOX_OF_DIAMONDS = "SHOP_BOX_OF_DIAMONDS";
	public const string SHOP_CHEST_OF_DIAMONDS = "SHOP_CHEST_OF_DIAMONDS";
	public const string SHOP_FILL_METAL_10 = "SHOP_FILL_METAL_10";
	public const string SHOP_FILL_METAL_50 = "SHOP_FILL_METAL_50";
	public const string SHOP_FILL_METAL_100 = "SHOP_FILL_METAL_100";
	public const string SHOP_FILL_CRYSTAL_10 = "SHOP_FILL_CRYSTAL_10";
	public const string SHOP_FILL_CRYSTAL_50 = "SHOP_FILL_CRYSTAL_50";
	public const string SHOP_FILL_CRYSTAL_100 = "SHOP_FILL_CRYSTAL_100";
	
	//==========================================================
	//Buttons
	//==========================================================
	
	public const string BUTTON_INFO = "BUTTON_INFO";
	public const string BUTTON_UPGRADE = "BUTTON_UPGRADE";
	public const string BUTTON_CANCEL = "BUTTON_CANCEL";
	public const string BUTTON_INSTANT = "BUTTON_INSTANT";
	public const string BUTTON_SET_WARP = "BUTTON_SET_WARP";
	public const string BUTTON_SQUANDRON = "BUTTON_SQUANDRON";
	public const string BUTTON_COLLECT = "BUTTON_COLLECT";
	public const string BUTTON_RESEARCH = "BUTTON_RESEARCH";
	public const string BUTTON_REINFORCE = "BUTTON_REINFORCE";
	public const string BUTTON_BUILD_SHIPS = "BUTTON_BUILD_SHIPS";
	public const string BUTTON_SET_SKILLS = "BUTTON_SET_SKILLS";
	public const string BUTTON_CUSTOMIZE = "BUTTON_CUSTOMIZE";
	public const string BUTTON_CAPITAL_SHIPS = "BUTTON_CAPITAL_SHIPS";
	public const string BUTTON_SELL = "BUTTON_SELL";
	public const string BUTTON_SET = "BUTTON_SET";
	public const string BUTTON_UNSET = "BUTTON_UNSET";
	public const string BUTTON_RESTART = "BUTTON_RESTART"; //Data Initialization Button as per No. 7722
	public const string BUTTON_DELETE_PREFS = "BUTTON_DELETE_PREFS"; //Delete Prefs button as per No. 7722
	public const string BUTTON_TUTORIAL = "BUTTON_TUTORIAL";  //Restart Tutorial Button as per No.7722
	public const string BUTTON_RESET_DATA = "BUTTON_RESET_DATA";  //Reset Data Button as per NO.7722
	public const string BUTTON_START_DEFENCE = "BUTTON_START_DEFENCE";
	public const string BUTTON_SKIP = "BUTTON_SKIP";
	public const string DESCRIPTION_RESTART = "DESCRIPTION_RESTART";
	public const string DESCRIPTION_DELETE_PREFS = "DESCRIPTION_DELETE_PREFS";
	public const string DESCRIPTION_TUTORIAL = "DESCRIPTION_TUTORIAL";
	public const string DESCRIPTION_RESET_DATA = "DESCRIPTION_RESET_DATA";
	
	//==========================================================
	//Messages
	//==========================================================
	
	public const string MSG_BASE_DEFEATED = "MSG_BASE_DEFEATED"; //You found and defeated the enemy! They will be reminded when you attack them again.
	public const string MSG_BASE_DEFENDED = "MSG_BASE_DEFENDED"; //Damage to your base has been reduced due to Energy Shield and Ally Star Bases in the area during attack by enemies. Defense played great role in not being brought down. 
	public const string MSG_BASE_LOST = "MSG_BASE_LOST"; //When your base is seized by enemy attack, you should start over and rebuild your missile launch pad. %%% Drones in base were used for the battle, and initialized.
	
	public const string MSG_BASE_DEFEATED_TITLE = "MSG_BASE_DEFEATED_TITLE"; //Crush enemy base
	public const string MSG_BASE_DEFENDED_TITLE = "MSG_BASE_DEFENDED_TITLE"; //Defense in Action
	public const string MSG_BASE_LOST_TITLE = "MSG_BASE_LOST_TITLE"; //The base has been taken by the enemy.

	public const string MSG_TITLE_ENEMY_ATTACK = "MSG_TITLE_ENEMY_ATTACK"; //Enemy attack!
	public const string MSG_ENEMY_ATTACK = "MSG_ENEMY_ATTACK"; //%%% Attack! Damage to your base has been reduced due to Energy Shield and allied forces in the area. Taken defenses have played great role to ease up the damages.
	
	public const string ALLIANCE_REALLY_LEAVE = "ALLIANCE_REALLY_LEAVE";  //Leave the Alliance [%%%]. If you don't have an Alliance, you won't receive credits and votes.
	public const string ALLIANCE_FIRST_JOIN = "ALLIANCE_FIRST_JOIN"; //Join the Alliance. If you don't have an Alliance, you won't receive credits and votes.
	
	public const string ALLIANCE_CANNOT_JOIN_DURING_WAR = "ALLIANCE_CANNOT_JOIN_DURING_WAR"; //During a Guild War, the leader cannot be changed, and Alliance name/badges cannot be changed, and Comrade Alliance cannot leave the Alliance.
	public const string ALLIANCE_CANNOT_LEAVE_DURING_WAR = "ALLIANCE_CANNOT_LEAVE_DURING_WAR"; //During a Guild War, you cannot leave the alliance.
	public const string ALLIANCE_CANNOT_KICK_OUT_DURING_WAR = "ALLIANCE_CANNOT_KICK_OUT_DURING_WAR"; //You cannot kick out anyone during a Guild War.
	public const string ALLIANCE_NOT_ENOUGH_MEMEBERS_FOR_WAR = "ALLIANCE_NOT_ENOUGH_MEMEBERS_FOR_WAR"; //Minimum number of users who can fight in the Guild War must be at least 15.
	public const string ALLIANCE_REQUIREMENT_NOT_MET = "ALLIANCE_REQUIREMENT_NOT_MET"; //The conditions for the Guild War do not meet the criteria.
	public const string ALLIANCE_TIME_UNTIL_WAR_END = "ALLIANCE_TIME_UNTIL_WAR_END"; //The Guild War will be concluded after %%%.

	public const string ALLIANCE_JOIN_REQUEST_SENT = "ALLIANCE_JOIN_REQUEST_SENT"; //Your request to join [%%%] has been sent. You can send a maximum of 10 requests (including those dropping out), but you can only apply once per alliance.
	public const string ALLIANCE_JOIN_REQUEST_ALREADY_SENT = "ALLIANCE_JOIN_REQUEST_ALREADY_SENT"; //You have already applied for [%%%] alliance.
	
	public const string ERR_ALLIANCE_NAME_EXISTS = "ERR_ALLIANCE_NAME_EXISTS"; //Duplicate name; save failed.
	
	//==========================================================
	//Alliance Roles - short
	//==========================================================
	
	public const string ALLIANCE_MEMBER_TYPE_LEADER = "ALLIANCE_MEMBER_TYPE_LEADER";
	public const string ALLIANCE_MEMBER_TYPE_SUBLEADER = "ALLIANCE_MEMBER_TYPE_SUBLEADER";
	public const string ALLIANCE_MEMBER_TYPE_NORMAL = "ALLIANCE_MEMBER_TYPE_NORMAL";
	
	//==========================================================
	//Skills
	//==========================================================
	
	public const string SKILL_NAME_1 = "SKILL_NAME_1";
	public const string SKILL_NAME_2 = "SKILL_NAME_2";
	public const string SKILL_NAME_3 = "SKILL_NAME_3";
	public const string SKILL_NAME_4 = "SKILL_NAME_4";
	public const string SKILL_NAME_5 = "SKILL_NAME_5";
	public const string SKILL_NAME_6 = "SKILL_NAME_6";
	public const string SKILL_NAME_7 = "SKILL_NAME_7";
	public const string SKILL_NAME_8 = "SKILL_NAME_8";
	public const string SKILL_NAME_9 = "SKILL_NAME_9";
	public const string SKILL_NAME_10 = "SKILL_NAME_10";
	public const string SKILL_NAME_11 = "SKILL_NAME_11";
	public const string SKILL_NAME_12 = "SKILL_NAME_12";
	//13 SpaceDog
	public const string SKILL_NAME_14 = "SKILL_NAME_14";
	public const string SKILL_NAME_15 = "SKILL_NAME_15";
	public const string SKILL_NAME_16 = "SKILL_NAME_16";
	
	public const string SKILL_DESCRIPTION_1 = "SKILL_DESCRIPTION_1";
	public const string SKILL_DESCRIPTION_2 = "SKILL_DESCRIPTION_2";
	public const string SKILL_DESCRIPTION_3 = "SKILL_DESCRIPTION_3";
	public const string SKILL_DESCRIPTION_4 = "SKILL_DESCRIPTION_4";
	public const string SKILL_DESCRIPTION_5 = "SKILL_DESCRIPTION_5";
	public const string SKILL_DESCRIPTION_6 = "SKILL_DESCRIPTION_6";
	public const string SKILL_DESCRIPTION_7 = "SKILL_DESCRIPTION_7";
	public const string SKILL_DESCRIPTION_8 = "SKILL_DESCRIPTION_8";
	public const string SKILL_DESCRIPTION_9 = "SKILL_DESCRIPTION_9";
	public const string SKILL_DESCRIPTION_10 = "SKILL_DESCRIPTION_10";
	public const string SKILL_DESCRIPTION_11 = "SKILL_DESCRIPTION_11";
	public const string SKILL_DESCRIPTION_12 = "SKILL_DESCRIPTION_12";
	//13 SpaceDog
	public const string SKILL_DESCRIPTION_14 = "SKILL_DESCRIPTION_14";
	public const string SKILL_DESCRIPTION_15 = "SKILL_DESCRIPTION_15";
	public const string SKILL_DESCRIPTION_16 = "SKILL_DESCRIPTION_16";
	
	//==========================================================
	//Achievements
	//==========================================================
	
	public const string ACHIEVEMENTS_TITLE_1 = "ACHIEVEMENTS_TITLE_1";
	public const string ACHIEVEMENTS_TITLE_2 = "ACHIEVEMENTS_TITLE_2";
	public const string ACHIEVEMENTS_TITLE_3 = "ACHIEVEMENTS_TITLE_3";
	public const string ACHIEVEMENTS_TITLE_4 = "ACHIEVEMENTS_TITLE_4";
	public const string ACHIEVEMENTS_TITLE_5 = "ACHIEVEMENTS_TITLE_5";
	public const string ACHIEVEMENTS_TITLE_6 = "ACHIEVEMENTS_TITLE_6";
	public const string ACHIEVEMENTS_TITLE_7 = "ACHIEVEMENTS_TITLE_7";
	public const string ACHIEVEMENTS_TITLE_8 = "ACHIEVEMENTS_TITLE_8";
	public const string ACHIEVEMENTS_TITLE_9 = "ACHIEVEMENTS_TITLE_9";
	public const string ACHIEVEMENTS_TITLE_10 = "ACHIEVEMENTS_TITLE_10";
	public const string ACHIEVEMENTS_TITLE_11 = "ACHIEVEMENTS_TITLE_11";
	public const string ACHIEVEMENTS_TITLE_12 = "ACHIEVEMENTS_TITLE_12";
	public const string ACHIEVEMENTS_TITLE_13 = "ACHIEVEMENTS_TITLE_13";
	public const string ACHIEVEMENTS_TITLE_14 = "ACHIEVEMENTS_TITLE_14";
	public const string ACHIEVEMENTS_TITLE_15 = "ACHIEVEMENTS_TITLE_15";
	public const string ACHIEVEMENTS_TITLE_16 = "ACHIEVEMENTS_TITLE_16";
	public const string ACHIEVEMENTS_TITLE_17 = "ACHIEVEMENTS_TITLE_17";
	public const string ACHIEVEMENTS_TITLE_18 = "ACHIEVEMENTS_TITLE_18";
	public const string ACHIEVEMENTS_TITLE_19 = "ACHIEVEMENTS_TITLE_19";
	public const string ACHIEVEMENTS_TITLE_20 = "ACHIEVEMENTS_TITLE_20";
	public const string ACHIEVEMENTS_TITLE_21 = "ACHIEVEMENTS_TITLE_21";
	public const string ACHIEVEMENTS_TITLE_22 = "ACHIEVEMENTS_TITLE_22";
	public const string ACHIEVEMENTS_TITLE_23 = "ACHIEVEMENTS_TITLE_23";
	public const string ACHIEVEMENTS_TITLE_24 = "ACHIEVEMENTS_TITLE_24";
	public const string ACHIEVEMENTS_TITLE_25 = "ACHIEVEMENTS_TITLE_25";	
	
	public const string ACHIEVEMENTS_DESC_1 = "ACHIEVEMENTS_DESC_1";
	public const string ACHIEVEMENTS_DESC_2 = "ACHIEVEMENTS_DESC_2";
	public const string ACHIEVEMENTS_DESC_3 = "ACHIEVEMENTS_DESC_3";
	public const string ACHIEVEMENTS_DESC_4 = "ACHIEVEMENTS_DESC_4";
	public const string ACHIEVEMENTS_DESC_5 = "ACHIEVEMENTS_DESC_5";
	public const string ACHIEVEMENTS_DESC_6 = "ACHIEVEMENTS_DESC_6";
	public const string ACHIEVEMENTS_DESC_7 = "ACHIEVEMENTS_DESC_7";
	public const string ACHIEVEMENTS_DESC_8 = "ACHIEVEMENTS_DESC_8";
	public const string ACHIEVEMENTS_DESC_9 = "ACHIEVEMENTS_DESC_9";
	public const string ACHIEVEMENTS_DESC_10 = "ACHIEVEMENTS_DESC_10";
	public const string ACHIEVEMENTS_DESC_11 = "ACHIEVEMENTS_DESC_11";
	public const string ACHIEVEMENTS_DESC_12 = "ACHIEVEMENTS_DESC_12";
	public const string ACHIEVEMENTS_DESC_13 = "ACHIEVEMENTS_DESC_13";
	public const string ACHIEVEMENTS_DESC_14 = "ACHIEVEMENTS_DESC_14";
	public const string ACHIEVEMENTS_DESC_15 = "ACHIEVEMENTS_DESC_15";
	public const string ACHIEVEMENTS_DESC_16 = "ACHIEVEMENTS_DESC_16";
	public const string ACHIEVEMENTS_DESC_17 = "ACHIEVEMENTS_DESC_17";
	public const string ACHIEVEMENTS_DESC_18 = "ACHIEVEMENTS_DESC_18";
	public const string ACHIEVEMENTS_DESC_19 = "ACHIEVEMENTS_DESC_19";
	public const string ACHIEVEMENTS_DESC_20 = "ACHIEVEMENTS_DESC_20";
	public const string ACHIEVEMENTS_DESC_21 = "ACHIEVEMENTS_DESC_21";
	public const string ACHIEVEMENTS_DESC_22 = "ACHIEVEMENTS_DESC_22";
	public const string ACHIEVEMENTS_DESC_23 = "ACHIEVEMENTS_DESC_23";
	public const string ACHIEVEMENTS_DESC_24 = "ACHIEVEMENTS_DESC_24";
	public const string ACHIEVEMENTS_DESC_25 = "ACHIEVEMENTS_DESC_25";

	//==========================================================
	//Structure Description
	//==========================================================

	public const string STRUCTURE_INFO_DESC_STAR_COMMAND = "STRUCTURE_INFO_DESC_STAR_COMMAND";
	public const string STRUCTURE_INFO_DESC_CAPITAL_SHIP_01 = "STRUCTURE_INFO_DESC_CAPITAL_SHIP_01";
	public const string STRUCTURE_INFO_DESC_CAPITAL_SHIP_02 = "STRUCTURE_INFO_DESC_CAPITAL_SHIP_02";
	public const string STRUCTURE_INFO_DESC_CAPITAL_SHIP_03 = "STRUCTURE_INFO_DESC_CAPITAL_SHIP_03";
	public const string STRUCTURE_INFO_DESC_CAPITAL_SHIP_04 = "STRUCTURE_INFO_DESC_CAPITAL_SHIP_04";
	public const string STRUCTURE_INFO_DESC_CAPITAL_SHIP_05 = "STRUCTURE_INFO_DESC_CAPITAL_SHIP_05";
	public const string STRUCTURE_INFO_DESC_REFINERY_01 = "STRUCTURE_INFO_DESC_REFINERY_01";
	public const string STRUCTURE_INFO_DESC_REFINERY_02 = "STRUCTURE_INFO_DESC_REFINERY_02";
	public const string STRUCTURE_INFO_DESC_STORAGE_01 = "STRUCTURE_INFO_DESC_STORAGE_01";
	public const string STRUCTURE_INFO_DESC_STORAGE_02 = "STRUCTURE_INFO_DESC_STORAGE_02";
	public const string STRUCTURE_INFO_DESC_STORAGE_03 = "STRUCTURE_INFO_DESC_STORAGE_03";
	public const string STRUCTURE_INFO_DESC_RESEARCH_FACILITY = "STRUCTURE_INFO_DESC_RESEARCH_FACILITY";
	public const string STRUCTURE_INFO_DESC_DRONE_FACTORY = "STRUCTURE_INFO_DESC_DRONE_FACTORY";
	public const string STRUCTURE_INFO_DESC_CAPITAL_SHIP_BAY = "STRUCTURE_INFO_DESC_CAPITAL_SHIP_BAY";
	public const string STRUCTURE_INFO_DESC_TURRET_02 = "STRUCTURE_INFO_DESC_TURRET_02";
	public const string STRUCTURE_INFO_DESC_TURRET_01 = "STRUCTURE_INFO_DESC_TURRET_01";
	public const string STRUCTURE_INFO_DESC_TURRET_03 = "STRUCTURE_INFO_DESC_TURRET_03";
	public const string STRUCTURE_INFO_DESC_TURRET_04 = "STRUCTURE_INFO_DESC_TURRET_04";
	public const string STRUCTURE_INFO_DESC_TURRET_05 = "STRUCTURE_INFO_DESC_TURRET_05";
	public const string STRUCTURE_INFO_DESC_TURRET_06 = "STRUCTURE_INFO_DESC_TURRET_06";
	public const string STRUCTURE_INFO_DESC_TURRET_07 = "STRUCTURE_INFO_DESC_TURRET_07";
	public const string STRUCTURE_INFO_DESC_TURRET_08 = "STRUCTURE_INFO_DESC_TURRET_08";
	public const string STRUCTURE_INFO_DESC_ALLIANCE_HALL = "STRUCTURE_INFO_DESC_ALLIANCE_HALL";
	public const string STRUCTURE_INFO_DESC_SHIELD_PLATFORM = "STRUCTURE_INFO_DESC_SHIELD_PLATFORM";
	public const string STRUCTURE_INFO_DESC_MINE_01 = "STRUCTURE_INFO_DESC_MINE_01";
	public const string STRUCTURE_INFO_DESC_MINE_02 = "STRUCTURE_INFO_DESC_MINE_02";
	public const string STRUCTURE_INFO_DESC_MINE_03 = "STRUCTURE_INFO_DESC_MINE_03";
	public const string STRUCTURE_INFO_DESC_CARRIER_01 = "STRUCTURE_INFO_DESC_CARRIER_01";
	public const string STRUCTURE_INFO_DESC_CARRIER_02 = "STRUCTURE_INFO_DESC_CARRIER_02";
	public const string STRUCTURE_INFO_DESC_CARRIER_03 = "STRUCTURE_INFO_DESC_CARRIER_03";
	public const string STRUCTURE_INFO_DESC_CARRIER_04 = "STRUCTURE_INFO_DESC_CARRIER_04";
	public const string STRUCTURE_INFO_DESC_CARRIER_05 = "STRUCTURE_INFO_DESC_CARRIER_05";
	public const string STRUCTURE_INFO_DESC_DRONE_01 = "STRUCTURE_INFO_DESC_DRONE_01";
	public const string STRUCTURE_INFO_DESC_DRONE_02 = "STRUCTURE_INFO_DESC_DRONE_02";
	public const string STRUCTURE_INFO_DESC_DRONE_03 = "STRUCTURE_INFO_DESC_DRONE_03";
	public const string STRUCTURE_INFO_DESC_DRONE_04 = "STRUCTURE_INFO_DESC_DRONE_04";
	public const string STRUCTURE_INFO_DESC_DRONE_05 = "STRUCTURE_INFO_DESC_DRONE_05";
	public const string STRUCTURE_INFO_DESC_DRONE_06 = "STRUCTURE_INFO_DESC_DRONE_06";
	public const string STRUCTURE_INFO_DESC_DRONE_07 = "STRUCTURE_INFO_DESC_DRONE_07";
	public const string STRUCTURE_INFO_DESC_DRONE_08 = "STRUCTURE_INFO_DESC_DRONE_08";
	public const string STRUCTURE_INFO_DESC_DRONE_09 = "STRUCTURE_INFO_DESC_DRONE_09";

	public const string SKILL_INFO_DESC_01 = "SKILL_INFO_DESC_01";
	public const string SKILL_INFO_DESC_02 = "SKILL_INFO_DESC_02";
	public const string SKILL_INFO_DESC_03 = "SKILL_INFO_DESC_03";
	public const string SKILL_INFO_DESC_04 = "SKILL_INFO_DESC_04";
	public const string SKILL_INFO_DESC_05 = "SKILL_INFO_DESC_05";
	public const string SKILL_INFO_DESC_06 = "SKILL_INFO_DESC_06";
	public const string SKILL_INFO_DESC_07 = "SKILL_INFO_DESC_07";
	public const string SKILL_INFO_DESC_08 = "SKILL_INFO_DESC_08";
	public const string SKILL_INFO_DESC_09 = "SKILL_INFO_DESC_09";
	public const string SKILL_INFO_DESC_10 = "SKILL_INFO_DESC_10";
	public const string SKILL_INFO_DESC_11 = "SKILL_INFO_DESC_11";
	public const string SKILL_INFO_DESC_12 = "SKILL_INFO_DESC_12";
	public const string SKILL_INFO_DESC_14 = "SKILL_INFO_DESC_14";
	public const string SKILL_INFO_DESC_15 = "SKILL_INFO_DESC_15";
	public const string SKILL_INFO_DESC_16 = "SKILL_INFO_DESC_16";

	//==========================================================
	//Notifications
	//==========================================================
	
	public const string NOTIFICATION_CONSTRUCTION_COMPLETE = "NOTIFICATION_CONSTRUCTION_COMPLETE";
	public const string NOTIFICATION_RECOVERY_COMPLETE = "NOTIFICATION_RECOVERY_COMPLETE";
	public const string NOTIFICATION_DAILY_BONUS = "NOTIFICATION_DAILY_BONUS";
	public const string NOTIFICATION_MONTHLY_PASS = "NOTIFICATION_MONTHLY_PASS";
	public const string NOTIFICATION_RESEARCH_COMPLETE = "NOTIFICATION_RESEARCH_COMPLETE";
	public const string NOTIFICATION_COMEBACK = "NOTIFICATION_COMEBACK";

	//==========================================================
	// IMPLEMENTS
	//==========================================================

	private static Localizable instance = null;
	private static bool initialized = false;
	
	public UIFont mainFont;
	public UIFont defaultFont;
	private JSONNode languages;

	private void Awake()
	{
		// Static state is set before changeLanguage and loadLocalizeData run, because
		// loadLocalizeData goes through addLocalizeText, which reads instance. If these
		// assignments moved later, that call would dereference a null instance.
		instance = this;
		initialized = true;
		// Starts every session on the default font. changeFont is not called here, so a Korean,
		// Chinese or Japanese font only appears after changeFont or
		// initializeLanguageFromSystemLanguage(true) runs.
		mainFont.replacement = defaultFont;
		// SELECTED_LANGUAGE must be set before the first parse call. Otherwise parse indexes each
		// entry with a null language code.
		changeLanguage();
		loadLocalizeData();
	}

	private void OnDestroy()
	{
		// Points the font back to the default when the object is destroyed, so the shared mainFont
		// does not keep a language font after this object is gone.
		mainFont.replacement = defaultFont;
		initialized = false;
	}

	public static string SELECTED_LANGUAGE { get; private set; }
	
	/// <summary>
	/// Traditional, generic and Simplified Chinese all share "zh-cn", so they read the same column
	/// and get the same font in changeFont.
	/// </summary>
	private static Dictionary<SystemLanguage, string> langCodeConvertTable = new Dictionary<SystemLanguage, string> {
		{SystemLanguage.English,	"en"},
		{SystemLanguage.Japanese,	"jp"},
		{SystemLanguage.French,	"fr"},
		{SystemLanguage.ChineseTraditional,		"zh-cn"},
		{SystemLanguage.Chinese,		"zh-cn"},
		{SystemLanguage.ChineseSimplified,		"zh-cn"},
		{SystemLanguage.Korean,	"ko"},
		{SystemLanguage.Italian,	"it"},
		{SystemLanguage.Portuguese,	"pt"},
		{SystemLanguage.Spanish,	"es"},
		{SystemLanguage.German,	"de"},

	};
	
	/// <summary>
	/// Keys for each language's display name, resolved through parse in getLanguageName. Languages
	/// missing here show an empty name.
	/// </summary>
	public static Dictionary<SystemLanguage, string> langNameLocalizeKeyTable = new Dictionary<SystemLanguage, string> {
		{SystemLanguage.English, "SETTINGS_BUTTON_LANGUAGE_EN"},
		{SystemLanguage.Japanese,	"SETTINGS_BUTTON_LANGUAGE_JP"},
		{SystemLanguage.French,	"SETTINGS_BUTTON_LANGUAGE_FR"},
		{SystemLanguage.ChineseTraditional,		"SETTINGS_BUTTON_LANGUAGE_ZH"},
		{SystemLanguage.Chinese,		"SETTINGS_BUTTON_LANGUAGE_ZH"},
		{SystemLanguage.ChineseSimplified,		"SETTINGS_BUTTON_LANGUAGE_ZH"},
		{SystemLanguage.Korean,	"SETTINGS_BUTTON_LANGUAGE_KO"},
		{SystemLanguage.Italian,	"SETTINGS_BUTTON_LANGUAGE_IT"},
		{SystemLanguage.Portuguese,	"SETTINGS_BUTTON_LANGUAGE_PT"},
		{SystemLanguage.Spanish,	"SETTINGS_BUTTON_LANGUAGE_ES"},
		{SystemLanguage.German, "SETTINGS_BUTTON_LANGUAGE_DE"},
	};
	
	/// <summary>
	/// Only ChineseSimplified is listed among the Chinese variants. Since all three map to "zh-cn",
	/// offering one of them is enough to cover the shared column.
	/// </summary>
	public static List<SystemLanguage> activeLanguages = new List<SystemLanguage>{
		SystemLanguage.English,
		SystemLanguage.French, 
		SystemLanguage.Japanese, 
		SystemLanguage.ChineseSimplified, 
		SystemLanguage.Korean, 
		SystemLanguage.Italian, 
		SystemLanguage.Portuguese, 
		SystemLanguage.Spanish,
		SystemLanguage.German,
	};

	public void loadLocalizeData()
	{
		// The planner table is loaded first and becomes the base. Entries from JSON_DATA_PATH are
		// then merged in through addLocalizeText, which only adds keys not already present, so on
		// a duplicate key the planner text wins.
		string plannerLozalizeText = Resources.Load<TextAsset>("other/text/Localize_Planner").text;
		languages = tsvToJson(plannerLozalizeText);
		var lozalizeText = Resources.Load<TextAsset>(JSON_DATA_PATH).text;
		addLocalizeText(lozalizeText);
		// This check runs after the merge. tsvToJson always returns a new object, so with the
		// shown code this stays non-null, and an unreadable resource fails earlier at .text or
		// ReadLine.
		if (languages == null ) {
			Debug.LogWarning("Localize Data broken.");
		}
	}
	
	public static string parse(string key)
	{
		// initialized is set in Awake and cleared in OnDestroy. Any call before Awake or after the
		// object is destroyed returns an empty string instead of touching a stale or null
		// instance.
		if (!initialized) {
			Debug.LogWarning("Not Initialize Lozalizable");
			return string.Empty;
		}
		// Only one table is held, so each key maps to an object of language code to text, as built
		// by tsvToJson. Example: languages["BUTTON_SELL"]["fr"].
		var trans = instance.languages[key];
		if(trans == null) {
			Debug.LogWarning("Localize undefined [" + key + "]");
			// Outside NORMAL mode an unknown key comes back prefixed with "UNDEFINED:" so it
			// stands out on screen. In NORMAL mode the bare key is shown instead, so players never
			// see the marker.
			if (SceneSystem.GAME_MODE != SceneSystem.GAME_MODE_PRODUCTION) {
				return "UNDEFINED:" + key;
			}
			return key;
		}
		// When the key exists but the table has no column named by SELECTED_LANGUAGE, the lookup
		// yields whatever SimpleJSON returns for a missing child rather than throwing. The result
		// then depends on that library, not on this method.
		return trans[SELECTED_LANGUAGE].Value;
	}
	
	//[original][new] regist
	public static void addLocalizeText(string text)
	{
		addLocalizeText(tsvToJson(text) as JSONClass);
	}
	
	//[original]
	public static void addLocalizeText(JSONClass source)
	{
		// Merges into the existing table in place. Keys already defined are left untouched, so
		// calling this twice with the same text adds nothing the second time.
		JSONClass regist = instance.languages.AsObject;
		// A source that is not a JSONClass arrives here as null through the "as" cast, and the
		// merge is skipped without a warning.
		if (regist == null || source == null) {
			return;
		}
		StringWriter sw = new StringWriter();
		foreach(var node in source)
		{
			// Treats a null lookup as an absent key. The comparison relies on SimpleJSON's own
			// equality for its missing-node result.
			if(regist[node.Key] == null)
			{
				sw.WriteLine("[Add] " + node.Key);
				regist.Add(node.Key, node.Value);
			}
		}
		Debug.Log(sw.ToString());
		sw.Close();
		instance.languages = regist;
	}

	//[original] [new] overwrite
	public static void overwriteLocalizeText(string text)
	{
		overwriteLocalizeText(tsvToJson(text) as JSONClass);
	}

	//[original]
	public static void overwriteLocalizeText(JSONClass source)
	{
		// Unlike addLocalizeText, a key already present here has its whole language object
		// replaced, not merged per language. A source row that lacks a column drops that language
		// for the key.
		JSONClass regist = instance.languages.AsObject;
		if (regist == null || source == null) {
			return;
		}
		StringWriter sw = new StringWriter();
		foreach(var node in source)
		{
			var currentDefine = regist[node.Key];
			if(currentDefine == null)
			{
				regist.Add(node.Key, node.Value);
				sw.WriteLine("add " + node.Key);
			}
			else
			{
				// The log shows the "jp" column before and after the change, with no separator
				// between the key and the old text. Note that this log text is never written to
				// Debug, because sw is only closed.
				sw.WriteLine("replace " + node.Key + currentDefine["jp"].ToString() + " => " + node.Value["jp"].ToString());
				regist[node.Key] = node.Value;
			}
		}
		sw.Close();
		instance.languages = regist;
	}
	
	//first column header "key" required.
	public static JSONNode tsvToJson(string text)
	{
		// Expects the first line to be a tab-separated header whose first cell is "key" and whose
		// other cells are language codes such as "en" or "jp". Those cells become the inner keys
		// that parse indexes with SELECTED_LANGUAGE.
		var sr = new StringReader(text);
		// An empty string makes ReadLine return null, so this line throws instead of returning an
		// empty table.
		var header = sr.ReadLine().Split('\t');
		// Both header checks only warn and then continue, so a bad header still produces a table
		// keyed by whatever the first column holds.
		if (header[0] != "key") {
			Debug.LogWarning("Invalidate TSV. header first not [key].");
		}
		if (header.Length <= 1) {
			Debug.LogWarning("Invalidate TSV. need column longer 1");
		}
		var load = new JSONClass();
		var sw = new StringWriter();
		int linenum = 0;
		for(var line = sr.ReadLine(); line != null; line = sr.ReadLine()) {
			linenum++;
			var columns = line.Split('\t');
			// A row with a different cell count is logged but still loaded. Extra cells past the
			// header width are skipped below, and a short row simply lacks the later languages.
			if(columns.Length != header.Length) {
				Debug.LogWarning("Invalidate TSV. from " + line);
				// The "[0]" format prints the row number in brackets, for example "[3]", counting
				// data rows from 1 after the header.
				sw.WriteLine(linenum.ToString("[0]") + line);
			}
			var item = new JSONClass();
			// Starts at 1 because column 0 is the key itself. Example: the row
			// "BUTTON_SELL\tSell\tVendre" under the header "key\ten\tfr" becomes
			// {"en":"Sell","fr":"Vendre"}.
			for(int i = 1, size = Math.Min(columns.Length, header.Length); i < size; i++) {
				// The two-character sequence backslash-n in a cell is turned into a real newline,
				// since a literal line break would end the TSV row.
				item.Add(header[i], new JSONData(columns[i].Replace("\\n", "\n")));
			}
			// A blank line yields the key "" with no languages. A repeated key is passed to Add
			// again, and what then happens depends on SimpleJSON's Add.
			load.Add(columns[0], item);
		}
		if(!string.IsNullOrEmpty(sw.ToString())) {
			Debug.LogWarning(sw.ToString());
		}
		sw.Close();
		return load;
	}
	
	public static string getLanguageName(SystemLanguage language)
	{
		if(langNameLocalizeKeyTable.ContainsKey(language)) {
			return parse(langNameLocalizeKeyTable[language]);
		}
		return string.Empty;
	}
	
	public static string getLanguageCode(SystemLanguage language)
	{
		if(langCodeConvertTable.ContainsKey(language)) {
			return langCodeConvertTable[language];
		}
		// Any language without an entry, for example Russian, gets English's code, so parse always
		// receives a code from this table.
		return langCodeConvertTable[SystemLanguage.English];
	}

	/// <summary>
	/// Call when activate language setting.
	/// </summary>
	public static void changeLanguage()
	{
		// Parses the stored setting as a SystemLanguage name, so it must be exactly an enum member
		// name such as "Korean"; Enum.Parse throws on any other string, including an empty one. A
		// valid language missing from langCodeConvertTable, for example Russian, resolves to "en".
		SELECTED_LANGUAGE = getLanguageCode((SystemLanguage)Enum.Parse(typeof(SystemLanguage), LocalSaveData.settingsLocalize));
	}

	public static void changeFont()
	{
        UIFont font = null;
		GameObject prefab = null;
        // The comparisons use codes from langCodeConvertTable, so "jp" rather than "ja" is needed
        // to match the Japanese entry.
        if(SELECTED_LANGUAGE == "ko") {
            prefab = SceneSystem.ASSET.loadBundleAsset("Assets/AssetBundles/Font/Font-ko.prefab", typeof(GameObject)) as GameObject;
        } else if (SELECTED_LANGUAGE == "zh-cn") {
            prefab = SceneSystem.ASSET.loadBundleAsset("Assets/AssetBundles/Font/Font-zh-cn.prefab", typeof(GameObject)) as GameObject;
        } else if (SELECTED_LANGUAGE == "jp") {
            prefab = SceneSystem.ASSET.loadBundleAsset("Assets/AssetBundles/Font/Font-jp.prefab", typeof(GameObject)) as GameObject;
        }
		if (prefab != null) {
			font = prefab.GetComponent<UIFont>();
		}
		
        // This covers every other language and any bundle load that failed or lacks a UIFont, so a
        // replacement font is always assigned.
        if (font == null) {
            font = instance.defaultFont;
        }
		// The text keeps using mainFont and only its replacement is swapped, so labels need no
		// rewiring when the language changes.
		instance.mainFont.replacement = font;
	}

	/// <summary>
	/// Resets the language to the device's language and optionally swaps the font to match it.
	/// </summary>
	public static void initializeLanguageFromSystemLanguage(bool changeFontFlag)
	{
		// Overwrites the saved setting with the device language, which is always a SystemLanguage
		// name, so the Enum.Parse in changeLanguage cannot fail on it.
		LocalSaveData.settingsLocalize = Application.systemLanguage.ToString();
		changeLanguage();
		if (changeFontFlag) {
			changeFont();
		}
	}
	
}
