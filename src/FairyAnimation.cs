/*
 * Every 1.5 seconds of real time, unaffected by Time.timeScale, draws one random number and
 * replays each head, eye or wing clip whose range contains it.
 */
using UnityEngine;

public class FairyAnimation : MonoBehaviour {
	float lastAnimationTime = 0.0f;
	public Animator HeadAnimation;
	public Animator EyeAnimation;
	public Animator WingAnimation;
	
	// Use this for initialization
	void Start ()
	{
		lastAnimationTime = Time.realtimeSinceStartup;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(Time.realtimeSinceStartup - lastAnimationTime > 1.5f)
		{
			// The ranges overlap: 0.4 plays head and eye, 0.6 plays eye and wings, and 0.1 or 0.9
			// plays nothing.
			float kindOfAnimation = Random.Range(0.0f, 1.0f);
			
			if(kindOfAnimation > 0.2f && kindOfAnimation < 0.5f)
			{
				HeadAnimation.Rebind();
				HeadAnimation.Play("FairyMotion");
			}
			
			if(kindOfAnimation > 0.3f && kindOfAnimation < 0.8f)
			{
				EyeAnimation.Rebind();
				EyeAnimation.Play("FairEye");
			}
			
			if(kindOfAnimation > 0.5f && kindOfAnimation < 0.8f)
			{
				WingAnimation.Rebind();
				WingAnimation.Play("FairWings");
			}
			
			lastAnimationTime = Time.realtimeSinceStartup;
		}
	}
}
