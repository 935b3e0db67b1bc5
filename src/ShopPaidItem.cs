/*
 * Fills one paid-item card from a PaidItemDetail. Diamond items show the amount including the VIP
 * bonus. Any other item type is shown as a monthly pass with its total, a description and the
 * remaining days. Up to three badges (bonus, popular, best value) are collected into
 * loopingBubbles, and bubbleLoop cycles through them. updateDisplay stops the previous cycle
 * before rebuilding the list, so a reused card never runs two loops.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;


using UnityEngine;


public class ShopPaidItem : MonoBehaviour {
	[SerializeField] private
	UILabel nameLabel;

	[SerializeField] private
	UILabel amountLabel;

	[SerializeField] private
	UILabel priceLabel;

	[SerializeField] private
	UILabel vipPointLabel;

	[SerializeField] private
	UILabel vipBonusLabel;

	[SerializeField] private
	UISprite iconSprite;

	[SerializeField]
	private UILabel amountBonusLabel;

	[SerializeField]
	private UIWidget amountBonusWidget;

	[SerializeField]
	private UIWidget popularWidget;

	[SerializeField]
	private UIWidget bestValueWidget;

	[SerializeField]
	private UILabel descriptionLabel;

	[SerializeField]
	private GameObject totalLabel;	// ボーナス込みトータルの数.

	[SerializeField]
	private UILabel remainingLabel;	// 残り日数.

	void Awake()
	{
		// Initializes DOTween with recycling off, safe mode on and errors-only logging, before
		// bubbleLoop builds any sequence.
		DOTween.Init (false, true, LogBehaviour.ErrorsOnly);
	}

	Coroutine loopBubblesCoroutine;
	private List<UIWidget> loopingBubbles = new List<UIWidget>();

	/// <summary>
	/// Zero or one badge is simply shown and the coroutine ends. With more, one badge is held for 2
	/// s, then it fades out while the next fades in over 0.5 s. The index wraps, so three badges
	/// cycle 0, 1, 2, 0.
	/// </summary>
	IEnumerator bubbleLoop()
	{
		if(loopingBubbles.Count <= 1)
		{
			foreach(UIWidget w in loopingBubbles)
			{
				w.alpha = 1;
			}
			yield break;
		}
		int count = 0;
		while(true)
		{
			for (int i = 0; i < loopingBubbles.Count; i++)
			{
				if(i == count)
				{
					loopingBubbles[i].alpha = 1;
				}
				else
				{
					loopingBubbles[i].alpha = 0;
				}
			}
			
			yield return new WaitForSeconds(2);
			
			
			UIWidget target = loopingBubbles[(count + 1) % loopingBubbles.Count];
			UIWidget current = loopingBubbles[count];
			
			Sequence seq = DOTween.Sequence()
				.Append(DOTween.To(x=> target.alpha = x, 0, 1, 0.5f).SetEase(Ease.Linear))
					.Join(DOTween.To(x=> current.alpha = x, 1, 0, 0.5f).SetEase(Ease.Linear));
				
			yield return seq.WaitForCompletion();
			
			count = (count+1) % loopingBubbles.Count;
		}
	}

	public void updateDisplay(PaidItemDetail data) {
		loopingBubbles.Clear();
		if(loopBubblesCoroutine != null)
		{
			StopCoroutine(loopBubblesCoroutine);
		}
		
		nameLabel.text = data.title;
		if( data.itemType == "diamond"  )
		{
			totalLabel.SetActive( true );
			// The bonus is truncated to int; amount 100 at rate 0.15 gives bonus 15 and label 115.
			int bonus			= (int)( data.amount * SceneSystem.DATA.vipSystem.getDiamondBonusRate() );
			vipBonusLabel.text	= Localizable.parse( "SHOP_VIP_BONUS" ).Replace( "<amount>", bonus.ToString() );
			amountLabel.text	= ( data.amount + bonus ).ToString();
			vipBonusLabel.gameObject.SetActive( true );
			descriptionLabel.gameObject.SetActive( false );
			remainingLabel.text	= string.Empty;
		}
		else
		{	// 月間パス.
			MonthlyPassSystem	system	= SceneSystem.DATA.monthlyPassSystem;
			// Total is daily amount times added days plus the immediate amount, e.g. 10 × 30 + 300
			// = 600.
			amountLabel.text	= ( system.amountPerDay * system.addExpirationDays + data.amount ).ToString();
			descriptionLabel.text	= Localizable.parse( "ITEM_PRICE_MONTHLY_DIAMOND_PASS" ).Replace( "<amount>", SceneSystem.DATA.monthlyPassSystem.amountPerDay.ToString() );
			descriptionLabel.text	+= "\n";
			totalLabel.SetActive( true );
			vipBonusLabel.gameObject.SetActive( false );
			descriptionLabel.gameObject.SetActive( true );
			descriptionLabel.text	+= Localizable.parse( "ITEM_DESCRIPTION_MONTHLY_DIAMOND_PASS" ).Replace( "<amount>", data.amount.ToString() );

			int remainingDays	= SceneSystem.DATA.monthlyPassSystem.getRemainingDays();
			if( remainingDays > 0 )
			{
				remainingLabel.text	= Localizable.parse( "MSG_DAYS_REMAINING" ).Replace( "<day>", remainingDays.ToString() );
			}
			else
			{
				remainingLabel.text	= string.Empty;
			}
		}
		
		priceLabel.text = data.price;
		vipPointLabel.text = Localizable.parse( "LABEL_VIP_POINT_AMOUNT" ).Replace( "<amount>", data.vipPoint.ToString() );
		
		iconSprite.spriteName = data.icon;
		if (data.bonus > 0) {
			amountBonusLabel.text = Localizable.parse("LABEL_MORE").Replace ("<amount>", data.bonus.ToString ());
			amountBonusWidget.gameObject.SetActive (true);
			loopingBubbles.Add(amountBonusWidget);
		} else {
			amountBonusWidget.gameObject.SetActive (false);
		}
		
		if (data.popular) {
			popularWidget.gameObject.SetActive (true);
			loopingBubbles.Add(popularWidget);
		} else {
			popularWidget.gameObject.SetActive (false);
		}

		if (data.bestValue) {
			bestValueWidget.gameObject.SetActive (true);
			loopingBubbles.Add(bestValueWidget);
		} else {
			bestValueWidget.gameObject.SetActive (false);
		}
		
		// Restarted on every update with the badges added above, in bonus, popular, best value
		// order.
		loopBubblesCoroutine = StartCoroutine(bubbleLoop());
	}
}
