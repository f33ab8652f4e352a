/*
 * Fills one reward entry: the icon, an amount string formatted by display type, the colour of both
 * amount labels, and a star row. setShow stores the display type before calling setAmount because
 * setAmount reads it.
 */
using System.Collections.Generic;
using ralderix;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Common;

namespace IdleDefense
{
	public class CourierRewarDisplay : MonoBehaviour
	{
		public enum DisplayType
		{
			minutes,
			seconds,
			number
		}

		public Image imgIcon;
		[SerializeField]
		Text txtAmountType1;
		[SerializeField]
		Text txtAmountType2;

		[SerializeField]
		DisplayType displayType;

		[SerializeField]
		HorizontalLayoutGroup mStarsGrid;
		[SerializeField]
		List<Image> mImgStars;

		public void setShow(Sprite pIcon, string pAmount, bool pShowCurrency, Color pTextColor, DisplayType pDisplayType,
			int pStarCount = 0)
		{
			displayType = pDisplayType;
			setAmount(pShowCurrency, pAmount);
			setIcon(pIcon);
			setTextColor(pTextColor);
			SpritesCollection.PopulateStars15(mImgStars, pStarCount, mStarsGrid);
		}
		
		/// <summary>
		/// A pValue of "1" gives an empty label. Otherwise minutes and seconds append "m" or "s",
		/// so "30" becomes "30s", and number prefixes "x" to the value passed through
		/// LogicGeneral.formatUnit with 3. pIsType1 chooses which of the two labels is shown and
		/// filled; the other is hidden.
		/// </summary>
		public void setAmount(bool pIsType1, string pValue)
		{
			string amountText = string.Empty;
			if(pValue != "1")
			{
				switch (displayType)
				{
					case DisplayType.minutes:
						amountText += pValue + "m";
						break;
					case DisplayType.seconds:
						amountText += pValue + "s";
						break;
					case DisplayType.number:
						amountText = "x" + LogicGeneral.formatUnit(pValue, 3);
						break;
				}
			}
			if (pIsType1)
			{
				txtAmountType1.SetActive(true);
				txtAmountType2.SetActive(false);
				txtAmountType1.text = amountText;
			}
			else
			{
				txtAmountType2.SetActive(true);
				txtAmountType1.SetActive(false);
				txtAmountType2.text = amountText;
			}
		}

		public void setIcon(Sprite pIcon)
		{
			imgIcon.sprite = pIcon;
			var rect = imgIcon.GetComponent<RectTransform>();
			// Sets a minimum size: an icon narrower than 150 is reset to 150 by 150, and a wider
			// one keeps its size.
			if (rect.sizeDelta.x < 150f)
			{
				rect.sizeDelta = new Vector2(150f, 150f);
			}
		}

		public void setTextColor(Color color)
		{
			txtAmountType1.color = color;
			txtAmountType2.color = color;
		}
	}
}
