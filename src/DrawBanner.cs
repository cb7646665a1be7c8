/*
 * Runs a two-slot banner carousel. SetBannerList loads the first one or two images into the child
 * slots banner1 and banner2 and restarts the timer. Update counts mTime down, and each time it
 * runs out, bannerMove slides both slots 690 units left with their TweenPosition. Any slot that is
 * already off screen gets the next image first.
 */
using UnityEngine;
using System.Collections.Generic;
using Data;

public class DrawBanner : MonoBehaviour {

	public float DelayTime;
	private float mTime;
	private int next = 0;

	List<ImageLoaderInfo> bannerInfs = new List<ImageLoaderInfo>();

	void Start() {
	}

	public void SetBannerList(List<ImageLoaderInfo> banners)
	{
		if(banners == null)	
			return;
		if(banners.Count < 1)
			return;

		mTime = DelayTime;
		next = 0;
		bannerInfs = banners;

		if (bannerInfs.Count > 1)
		{
			for (int i = 1; i < 3; i++)
			{
				ImageLoaderInfo bi = bannerInfs[i - 1];
				ImageLoader.Instance.SetTexture(this.transform.Find("banner" + i),
					bi.path, 
					bi.url);
			}
		}
		else if(bannerInfs.Count == 1)
		{
			ImageLoaderInfo bi = bannerInfs[0];
			ImageLoader.Instance.SetTexture(this.transform.Find("banner1"),
				bi.path, 
				bi.url);
		}
	}
	void bannerMove()
	{
		if(!this.gameObject.activeInHierarchy)
			return;
		if (bannerInfs.Count >1)
		{
			mTime = DelayTime;
			for (int i = 1; i < 3; i++)
			{
				Transform tf = this.transform.Find("banner" + i);
				TweenPosition tp = Util.GetComponetSafe<TweenPosition>(tf);
				if(tp == null)
					break;
				// A slot left at -690 by the previous slide jumps to 690 with the next image, so
				// the two slots swap between x 0 and 690 every cycle.
				if(tf.localPosition.x < -600)
				{
					next ++;
					// next goes up before it is read and wraps to 0 past the last index, so with 3
					// banners it runs 1, 2, 0, 1.
					if(next  > bannerInfs.Count -1 )
					{
						next = 0;
					}
					ImageLoaderInfo bi = bannerInfs[next];

					ImageLoader.Instance.SetTexture(tf,
						bi.path, 
						bi.url);
					tf.localPosition = new Vector2(690,0);
				}
				tp.from.x = tf.localPosition.x;
				tp.to.x =tf.localPosition.x - 690;
				tp.ResetToBeginning();
				tp.PlayForward();
			}
		}
	}
	void Update()
	{
		if(mTime > 0)
		{
			mTime -= Time.deltaTime;
		}
		else
		{
			bannerMove();
			mTime = DelayTime;
		}
	}
}
