/*
 * Shows an integer as a row of digit sprites, in the editor as well as in play. Each frame it
 * reads back the value from the sprites it last placed. When that differs from number, it destroys
 * the child digits and instantiates one prefab per digit, most significant first, spaced by offset
 * and aligned around the object's origin.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ImageNumber : MonoBehaviour {
	public enum TextAlign{
		left_align,
		right_align,
		center_align
	};

	public int number = 0;
	public float offset = 0.0f;
	public Sprite[] numberSprites;
	public GameObject prefab;

	public TextAlign alignType = TextAlign.center_align;

	/// <summary>
	/// Sprites in the order they were placed, most significant first; GetCurrentNumber decodes the
	/// shown value from them.
	/// </summary>
	private List<Sprite> realSprites = new List<Sprite>();

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(GetCurrentNumber() != number){
			UpdateNumber();
		}
	}

	public void UpdateNumber ()
	{
		// Outside play mode Destroy is not allowed, so the old digits go at once.
		for(int i = transform.childCount - 1; i >= 0 ; --i){
			if(Application.isPlaying)
				Destroy(transform.GetChild(i).gameObject);
			else
				DestroyImmediate(transform.GetChild(i).gameObject);
		}

		int[] digits = GetDigitArray(number);
		Vector3 pos = Vector3.zero;
		// With offset 0.5 and three digits the row spans 1.0: center starts at -0.5, right starts
		// at -1.0 so the last digit sits on the origin, and left starts at 0.
		float totalOffset = offset * (digits.Length - 1);

		if(alignType == TextAlign.center_align){
			pos.x = - totalOffset / 2.0f;
		}else if(alignType == TextAlign.left_align){
			pos.x = 0.0f;
		}else if(alignType == TextAlign.right_align){
			pos.x = - totalOffset;
		}

		if(digits.Length <= 1){
			pos.x = 0.0f;
		}

		realSprites.Clear();

		for(int i = digits.Length - 1 ; i >= 0 ; --i){	
			int digit = digits[i];
			GameObject digitObject = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);
			SpriteRenderer digitRenderer = digitObject.GetComponent<SpriteRenderer>();
			digitRenderer.sprite = numberSprites[digit];
			digitObject.transform.parent = this.transform;
			digitObject.transform.localPosition = pos;

			pos.x += offset;
			realSprites.Add(digitRenderer.sprite);
		}
	}

	/// <summary>
	/// Digits come out least significant first, e.g. 123 gives {3,2,1}; the do-while yields {0} for
	/// zero.
	/// </summary>
	private int[] GetDigitArray(int numberValue)
	{
		List<int> list = new List<int>();

		int _number = numberValue;

		do{
			int digit = _number % 10;
			
			list.Add(digit);

			_number = _number / 10;
		}while(_number > 0);

		return list.ToArray();
	}

	private int GetCurrentNumber()
	{
		int number = 0;
		int digit = 0;
		
		if(realSprites.Count <= 0){
			return -1;
		}
		
		for(int i = 0 ; i < realSprites.Count ; ++i){
			digit = 0;
			for(int j = 0 ; j < numberSprites.Length ; ++j){
				if(numberSprites[j] == realSprites[i]){
					digit = (int)(j * Mathf.Pow(10, realSprites.Count-i-1));
					break;
				}			
			}

			number += digit;
		}

		return number;
	}
}
