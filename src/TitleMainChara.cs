/*
 * Makes one character card look largest, frontmost and brightest the nearer it is to x = 0 of its
 * parent. It recomputes scale, draw depth and tint whenever its local position changes. Cards
 * whose coming-soon label is active at Start are never reset to white.
 */
using UnityEngine;

public class TitleMainChara : MonoBehaviour
{
	const float CHARA_CELL = 110;

	[SerializeField] UITexture texture;
	[SerializeField] UILabel comingSoonLabel;
	[SerializeField] UISprite spriteFreeAnnnounce;

	Vector3 beforePosition;
	bool isCommingSoon = false;

	void Start ()
	{
		if(comingSoonLabel.gameObject.activeSelf)
		{
			isCommingSoon = true;
		}

		ChangePosition();
	}

	void Update ()
	{
		// Compares the full local position each frame against the value ChangePosition cached.
		if(beforePosition != transform.localPosition)
		{
			ChangePosition();
		}
	}

	/// <summary>
	/// X座標が変わったときの処理
	/// </summary>
	void ChangePosition()
	{
		beforePosition = transform.localPosition;

		var offsetPosX = Mathf.Abs(transform.localPosition.x);

		if(offsetPosX < CHARA_CELL)
		{
			//バナーをスケーリングする
			float scaleB = 0.1f;/*スケーリングを行い始めるBorder*/
			// Example: offset 55 gives scaleP 0.5, so the texture is 0.95, and the sprite's scale
			// and alpha are 0.85; at offset 0 both scales reach 1.0.
			float scaleP = (CHARA_CELL - offsetPosX)/CHARA_CELL;
			scaleB *= scaleP;
			texture.transform.localScale = new Vector3(0.9f+scaleB, 0.9f+scaleB, 1);

			float spriteScaleB = 0.3f;/*スケーリングを行い始めるBorder*/
			var spriteScaleP = (CHARA_CELL - offsetPosX)/CHARA_CELL;
			spriteScaleB *= spriteScaleP;
			spriteFreeAnnnounce.transform.localScale = new Vector3(0.7f+spriteScaleB, 0.7f+spriteScaleB, 1);
			spriteFreeAnnnounce.color = new Color(spriteFreeAnnnounce.color.r,spriteFreeAnnnounce.color.g,spriteFreeAnnnounce.color.b, 0.7f+spriteScaleB);
		}
		else 
		{
			//設定値へ戻して、サイズ変更処理終了
			texture.transform.localScale = new Vector3(0.9f, 0.9f,0.9f);
			spriteFreeAnnnounce.transform.localScale = new Vector3(0.7f, 0.7f,0.7f);
		}

		// Depth falls in bands as the card moves away, and the label always sits one above the
		// texture.
		if(offsetPosX < 55)
		{
			texture.depth = 21;
			comingSoonLabel.depth = 22;
		}
		else if(offsetPosX < 165)
		{
			texture.depth = 11;
			comingSoonLabel.depth = 12;
		}
		else if(offsetPosX < 275)
		{
			texture.depth = 8;
			comingSoonLabel.depth = 9;
		}
		else 
		{
			texture.depth = 6;
			comingSoonLabel.depth = 7;
		}

		if(offsetPosX < 55)
		{
			if(!isCommingSoon)
			{
				texture.color = Color.white;
			}
		}
		else 
		{
			// Example: offset 120 gives 0.8 - 0.25 = 0.55 grey.
			float color = 0.8f-(offsetPosX/240)/2;
			texture.color = new Color(color, color, color);
		}
	}
}
