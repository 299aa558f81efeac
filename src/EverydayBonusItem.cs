/*
 * Shows one card of the everyday-bonus row and animates it. Initialization fills the card from
 * bonus data and leaves it face down. SetupComponents then labels the card against the current day
 * and starts a flip for today's card and later cards. RotateCard advances that flip one step per
 * call. ForwardMoveAnim enlarges and lifts the selected card, and OnEndMoveAnim cleans up when its
 * height tween ends. MakePrticles plays a star burst that slows down over time.
 */
using UnityEngine;
using System.Collections;

public class EverydayBonusItem : MonoBehaviour
{
	public UILabel dayLabel;
	public UISprite background;
	public UILabel titleLabel;
	public UILabel count;
	public UI2DSprite sprite;
	public GameObject[] glow;
	[SerializeField] GameObject mark;
	
	[SerializeField] TweenRotation tweenRotation;
	public UIFont FontActiveCard;
	public UIFont FontInActiveCard;
	public GameObject face;
	public GameObject back;
	TweenHeight _tweenHeight;
	
	int spacingActive = -10;
	int spacingInActive = -2;
	
	int dayLabelSizeInActive = 40;
	int dayLabelSizeActive = 45;
	
	const float moveAnimDuration = 0.15f;
	const float _basicRotationTime = 0.01f;
	const float _semicircleRotationTime = 0.25f;
	const float _maxRotationTime = 0.25f;
	const float _slowSpeed = 0.01f;	
	float _speed = 4;
	
	const int _cardHeight = 260;
	const int _cardWidth = 165;
	
	const int _selectedCardHeight = 290;
	const int _selectedCardWidth = 175;
	
	int _firstBackDepth;
	int _itemNumber;
	int _dayNumber;
	
	bool _isForward;
	bool _enoughOfRotation;
	bool _isSemicircleRotation;
	
	public ParticleSystem _stars;
	ParticleSystem _star_child_1;

	GameObject _starChild1Go;
	
	
	public void MakePrticles()
	{
		// The particle system and its first child both start at the speed held in _speed, which
		// decrementSpeed then lowers.
		_stars.playbackSpeed = _speed;
		
		
		_starChild1Go = _stars.transform.GetChild(0).gameObject;
		
		_star_child_1 = _starChild1Go.GetComponent<ParticleSystem>();

		_star_child_1.playbackSpeed = _speed;
		
		
		StartCoroutine(decrementSpeed());
		
		_stars.Play();		
	}
	
	/// <summary>
	/// Lowers the speed by 6 per second, once per frame, until it falls below 1; from the starting
	/// value of 4 this takes about half a second.
	/// </summary>
	IEnumerator decrementSpeed()
	{
		while(_speed >= 1)
		{
			_star_child_1.playbackSpeed = _speed;
			_stars.playbackSpeed = _speed;
				
			_speed -= Time.deltaTime * 6;
			
			yield return new WaitForEndOfFrame();
		}
	}
	
	public void Initialization(int day, int itemNumber, int firstItemDepth)
	{
		_firstBackDepth = firstItemDepth;
		_itemNumber = itemNumber;
		_dayNumber = day;
		
		GameDataModel.EverydayBonusData data = GameData.GetModel<GameDataModel.EverydayBonusDataModel>().GetData(_itemNumber);
		int sid = 0;
		int bonusCount = 0;

		// Keeps the last entry enumerated from the bonus dictionary; an empty dictionary leaves
		// sid and count at 0.
		foreach (int key in data.Bonus.Keys)
		{
			sid = key;
			bonusCount = data.Bonus[key];
		}
		
		// Looks for a shop sprite by view name, then a material sprite by view name, and finally
		// the sprite for the bonus sid.
		if (SpriteManager.instance.GetShopSpriteByName(data.View) != null)
		{
			sprite.sprite2D = SpriteManager.instance.GetShopSpriteByName(data.View);
		}
		else
		{
			sprite.sprite2D = SpriteManager.instance.GetMaterialSpriteByName(data.View);
		}
		
		if (sprite.sprite2D == null)
			sprite.sprite2D = SpriteManager.instance.GetSprite(sid);
		
		titleLabel.text = Lang.GetTitle(sid);
		count.text = "+" + bonusCount;
		
		background.spriteName = "MainBackingBonus";
		
		foreach (GameObject oneGlow in glow)
			NGUITools.SetActive(oneGlow, false);
		NGUITools.SetActive(back, true);
		NGUITools.SetActive(face, false);
		NGUITools.SetActive(mark, false);
		
		dayLabel.text = string.Empty;
		
	}
	
	public void SetupComponents()
	{
		dayLabel.bitmapFont = FontInActiveCard;
		dayLabel.spacingX = spacingInActive;
		dayLabel.fontSize = dayLabelSizeInActive;
			
		// Today's card gets its own text and the active font, the card one item after today gets a
		// second text, and every other card shows its item number.
		if (_itemNumber == _dayNumber)
		{
			dayLabel.text = Lang.localeDictionary["flash:1382952380044"];
			
			dayLabel.bitmapFont = FontActiveCard;
			dayLabel.spacingX = spacingActive;
			dayLabel.fontSize = dayLabelSizeActive;
		}
		else if((_itemNumber - 1) == _dayNumber)
		{
			dayLabel.text = Lang.localeDictionary["flash:1383041362368"];
		}
		else
		{
			dayLabel.text = Locale.Concat("flash:1382952380043", new string[] { _itemNumber.ToString() });
		}
			
		// Only cards before the current day show the mark.
		if (_itemNumber < _dayNumber)
		{
			NGUITools.SetActive(mark, true);
		}
		else
		{
			NGUITools.SetActive(mark, false);
		}
			
		if (_itemNumber != _dayNumber)
		{
			foreach (GameObject oneGlow in glow)
			{
				NGUITools.SetActive(oneGlow, false);
			}
				
			background.height = _cardHeight;
			background.gameObject.transform.localPosition = Vector3.zero;
			back.transform.localPosition = Vector3.zero;
		}
		
		// Today's card and later cards start flipping with a 0.25 s tween flagged as a semicircle
		// rotation.
		if (_itemNumber >= _dayNumber)
		{
			tweenRotation.duration = _semicircleRotationTime;
			
			_isSemicircleRotation = true;
			
			RotateCard();
		}
	}
	
	/// <summary>
	/// Each call adds 0.01 s to the tween and then takes one step. Trace from SetupComponents: 0.26
	/// passes the 0.25 limit while the face is hidden, so the tween plays forward. The next call,
	/// at 0.27, swaps back and face and plays in reverse. The next, at 0.28, finds the face
	/// showing, resets the duration to 0.01 and plays nothing.
	/// </summary>
	public void RotateCard()
	{
			tweenRotation.duration += _basicRotationTime;

			if (tweenRotation.duration > _maxRotationTime)
			{
				_enoughOfRotation = true;
				
				if (_itemNumber == _dayNumber)
				{
					// The mark appears on today's card only when the flip was not started by
					// SetupComponents.
					if (!_isSemicircleRotation)
						NGUITools.SetActive(mark, true);
				}
			}
				

			if (_isForward)
			{
				if (_itemNumber == _dayNumber)
				{
					background.spriteName = "GoldBacking";
					
					foreach (GameObject oneGlow in glow)
					{
						oneGlow.GetComponent<UISprite>().depth = _firstBackDepth + 1;
					}			
				}
				
				// Back and face are toggled once on each forward-to-reverse step.
				NGUITools.SetActive(back, !back.activeSelf);
				NGUITools.SetActive(face, !face.activeSelf);
				
				tweenRotation.PlayReverse();
				
				_isForward = false;
			}
			else if (_enoughOfRotation && face.activeSelf == true)
			{
				tweenRotation.duration = _basicRotationTime;
				_isSemicircleRotation = false;
				
				_enoughOfRotation = false;
			}
			else
			{
				tweenRotation.PlayForward();
				
				_isForward = true;
			}
	}
	
	public void ForwardMoveAnim(float positionTo = 9)
	{
		// The glows go one depth below the background and the back sprite one above it, so the
		// glow draws behind the enlarged card.
		background.depth = _firstBackDepth;
		
		foreach (GameObject oneGlow in glow)
			oneGlow.GetComponent<UISprite>().depth = _firstBackDepth - 1;
		
		back.GetComponentInChildren<UISprite>().depth = _firstBackDepth + 1;

		// Height (260 to 290), width (165 to 175) and the y position of both background and back
		// tween together over 0.15 s; only the height tween reports when it finishes.
		_tweenHeight = background.gameObject.AddComponent<TweenHeight>();

		_tweenHeight.from = _cardHeight;
		_tweenHeight.to = _selectedCardHeight;
		_tweenHeight.duration = moveAnimDuration;
		_tweenHeight.method = UITweener.Method.EaseInOut;
		EventDelegate.Add(_tweenHeight.onFinished, OnEndMoveAnim);

		TweenWidth tweenWidth = background.gameObject.AddComponent<TweenWidth>();
		
		tweenWidth.from = _cardWidth;
		tweenWidth.to = _selectedCardWidth;
		tweenWidth.duration = moveAnimDuration;
		tweenWidth.method = UITweener.Method.EaseInOut;
		
		TweenPosition tweenPosition = background.gameObject.AddComponent<TweenPosition>();
		
		tweenPosition.to.y = positionTo;
		tweenPosition.duration = moveAnimDuration;
		tweenPosition.method = UITweener.Method.EaseInOut;
		
		TweenPosition tweenPosition2 = back.gameObject.AddComponent<TweenPosition>();
		
		tweenPosition2.to.y = positionTo;
		tweenPosition2.duration = moveAnimDuration;
		tweenPosition2.method = UITweener.Method.EaseInOut;
	}
	
	public void OnEndMoveAnim()
	{
		// The glows are toggled, so glows that were off turn on once the card has grown.
		foreach (GameObject oneGlow in glow)
			NGUITools.SetActive(oneGlow, !oneGlow.activeSelf);

		
		EventDelegate.Remove(_tweenHeight.onFinished, OnEndMoveAnim);
		NGUITools.Destroy(_tweenHeight);
	}
}
