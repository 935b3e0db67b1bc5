/*
 * Shows how much each status value rises on upgrade. It looks up the current and next level of the
 * skill, formats next minus current with the same rules as the current-value text, and puts "+" in
 * front. It returns an empty string when the gain is empty or formats as "0". getStatusOptions
 * adds Exp to the base rows, and that row shows the next level's research experience as it is, not
 * as a difference.
 */
using UnityEngine;
using System.Collections.Generic;

//  Upgrade用のスキル情報
public class UISkillUpgradeList : UISkillInfoList
{
	protected override string createStatusViewAddText(StatusViewType type, Status status)
	{
		string textStatusAddValue = string.Empty;

		//  レベル
		int lvCurrent = (int)status.level;
		
		//  次のレベル情報
		int lvNext = lvCurrent + 1;
		// The next level is looked up with the same skill id at the current level plus one.
		SkillLevel levelNext = SkillMap.getLevel((int)status.id, lvNext);
		
		//  現在のレベル情報
		SkillLevel level = SkillMap.getLevel((int)status.id, lvCurrent);

		//  アップグレード時に出るパラメータ
		string textStatusValue = string.Empty;

		switch (type) {
		case StatusViewType.FiveShotAttack:
			// Attack 10 to 12 gives 60 - 50, shown as "10".
			textStatusValue += (((float)levelNext.attack) * 5 - ((float)level.attack) * 5).ToString ("0.#");
			break;
		case StatusViewType.Damage:
		case StatusViewType.Attack:
			textStatusValue += (((float)levelNext.attack) - ((float)level.attack)).ToString ("0.#");
			break;
		case StatusViewType.AttackRange:
			textStatusValue += (((float)levelNext.range) - ((float)level.range)).ToString ("0.#");
			break;
		case StatusViewType.AttackSpeed:
			textStatusValue += (((float)levelNext.rate) - ((float)level.rate)).ToString ("0.#");
			break;
		case StatusViewType.DPS:
			textStatusValue += (((float)levelNext.damagePerSecond) - ((float)level.damagePerSecond)).ToString ("0.#");
			break;
		case StatusViewType.SplashDPS:
			// This is the change in damage per rate, e.g. 30/2 to 40/2 gives "5".
			textStatusValue += (((float)levelNext.splashDamage) / ((float)levelNext.rate) - ((float)level.splashDamage) / ((float)level.rate)).ToString ("0.#");
			break;
		case StatusViewType.Stun:
			textStatusValue += (((float)levelNext.stun) - ((float)level.stun)).ToString ("0.#");
			break;
		case StatusViewType.Duration:
			textStatusValue += (((float)levelNext.duration) - ((float)level.duration)).ToString ("0.#");
			break;
		case StatusViewType.EffectDuration:
			textStatusValue += (((float)levelNext.effectDuration) - ((float)level.effectDuration)).ToString ("0.#");
			break;
		case StatusViewType.MoveUp:
			// Speed 1.1 to 1.25 gives 0.15, shown as "15%".
			textStatusValue += (((float)levelNext.speed) - ((float)level.speed)).ToString ("0.#%");
			break;
		case StatusViewType.AttackUp:
			textStatusValue += (((float)levelNext.attack) - ((float)level.attack)).ToString ("0.#%");
			break;
		case StatusViewType.HitPointUp:
			textStatusValue += (((float)levelNext.health) - ((float)level.health)).ToString("0.#%");
			break;

		case StatusViewType.EnergyCost:
			// The int difference is joined to the string with no format, e.g. cost 5 to 6 gives
			// "1".
			textStatusValue += (int)levelNext.useCost - (int)level.useCost;
			break;
		case StatusViewType.Exp:
			// Exp is the next level's own value, not a difference.
			textStatusValue += levelNext.researchExp.ToString();
			break;
		}
		// Tiny gains that round away are hidden, e.g. 0.04 formats as "0" and shows nothing.
		if (textStatusValue != "0" && !string.IsNullOrEmpty (textStatusValue)) {
			textStatusAddValue += "+";
			textStatusAddValue += textStatusValue;
		}

		return textStatusAddValue;
	}

	//  上昇値で表示するパラメータ（現在値と比較して出す）
	protected override List<StatusViewType> getStatusOptions (int id)
	{
		// The rows from the base class come first, and Exp is added at the end.
		List<StatusViewType> list = base.getStatusOptions (id);

		//  Exp は常に上昇値しか使わないので、追加で指定しておく
		list.Add (StatusViewType.Exp);

		return list;
	}
}
