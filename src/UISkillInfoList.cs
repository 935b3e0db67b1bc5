/*
 * Formats one value of a skill's current level as the text for a status row. It looks up the level
 * by skill id and level, then shows the value with at most one decimal. Time values get a
 * localized seconds suffix, and multiplier values show their gain over 1 as a percentage. A type
 * with no case returns an empty string.
 */
using UnityEngine;

public class UISkillInfoList : UIStatusInfoList
{
	protected override string createStatusViewText (StatusViewType type, Status data)
	{
		SkillLevel level = SkillMap.getLevel((int)data.id, (int)data.level);

		string textStatusValue = string.Empty;

		switch (type) {
		case StatusViewType.Damage:
		case StatusViewType.Attack:
			textStatusValue = level.attack.value.ToString ("0.#");
			break;
		case StatusViewType.FiveShotAttack:
			// For example, attack 12.3 gives "61.5".
			textStatusValue = ((float)level.attack * 5).ToString("0.#");
			break;
		case StatusViewType.AttackRange:
			textStatusValue = level.range.value.ToString ("0.#");
			break;
		case StatusViewType.AttackSpeed:
			textStatusValue = level.rate.value.ToString("0.#");
			break;
		case StatusViewType.DPS:
			textStatusValue = ((float)level.damagePerSecond).ToString("0.#");
			break;
		case StatusViewType.SplashDPS:
			// Splash damage divided by rate, e.g. 30 / 2 gives "15".
			textStatusValue = ((float)level.splashDamage / (float)level.rate).ToString ("0.#");
			break;
		case StatusViewType.Stun:
			textStatusValue = level.stun.value.ToString ("0.#") + Localizable.parse ("TIME_SECOND");
			break;
		case StatusViewType.Duration:
			textStatusValue = level.duration.value.ToString ("0.#") + Localizable.parse ("TIME_SECOND");
			break;
		case StatusViewType.EffectDuration:
			textStatusValue = level.effectDuration.value.ToString ("0.#") + Localizable.parse ("TIME_SECOND");
			break;
		case StatusViewType.MoveUp:
			// "%" in the format multiplies by 100, so speed 1.25 gives 0.25, shown as "25%".
			textStatusValue = (((float)level.speed) - 1f).ToString("0.#%");
			break;
		case StatusViewType.AttackUp:
			textStatusValue = (((float)level.attack) - 1f).ToString("0.#%");
			break;
		case StatusViewType.HitPointUp:
			textStatusValue = (((float)level.health) - 1f).ToString("0.#%");
			break;
		case StatusViewType.EnergyCost:
			// No format string, so the cost is shown as plain default text.
			textStatusValue = level.useCost.value.ToString();
			break;
		}

		return textStatusValue;
	}
}
