/*
 * Shows an integer in a UILabel and counts it toward a target value a fixed step per frame.
 * SetParam either stores the target and works out the step, or jumps straight to the value.
 * AddParam adds to the target. Update moves currentParam toward afterParam and calls Repaint,
 * which is the only place the label text is written.
 */
using System;
using UnityEngine;

/// <summary>
/// CountUpLable スクリプト
/// </summary>
public class CountUpLabel : MonoBehaviour
{
    // Label
    [SerializeField]
    private UILabel paramLabel;

    // ポイントなどが増減したときに飛ぶアニメ
    [SerializeField] 
    private Animation paramUpAnimation;

    // pointが反映されるまでにかかるフレーム数を指定して、それに則った値でLabelの弄りを行う
    [SerializeField,Range(1, 100)]
    private int countUpFrame = 9;

    // 今のポイント
    private int currentParam;
    public int CurrentParam { get { return currentParam; } }

    // 増減後ポイント
    private int afterParam;

    // 増減差分
    private int diff;

    void Update()
    {
        if (this.currentParam == this.afterParam)
        {
            // 何もしない 
        }
        else
        {
            // Once the remaining distance is no more than one step, the value snaps to the target,
            // so the count never overshoots.
            if (Math.Abs(this.afterParam - this.currentParam) <= Math.Abs(this.diff))
            {
                this.currentParam = this.afterParam;
            }
            else
            {
                this.currentParam += this.diff;
            } 
            Repaint();        
        }
    }

    /// <summary>
    /// Label 値代入
    /// </summary>
    public void SetParam(int param, bool countAnimation)
    {
        if (countAnimation)
        {
            this.afterParam = param;

            if (this.afterParam > this.currentParam)
            {
                // Integer division truncates, and the step is at least 1. For example, going from
                // 0 to 20 with countUpFrame 9 gives diff 2. The count then shows 2, 4, … 18 and
                // snaps to 20 on the tenth frame.
                this.diff = Math.Max(1, (this.afterParam - this.currentParam) / countUpFrame);
            }
            else
            {
                // This is the decreasing case: the step is at most -1, so small drops still move.
                this.diff = Math.Min(-1, (this.afterParam - this.currentParam) / countUpFrame);
            }

            if (this.paramUpAnimation != null)
            {
                this.paramUpAnimation.Play();
            }
        }
        else
        {
            this.currentParam = param;
            this.afterParam = param;
            Repaint();
        }
    }

    /// <summary>
    /// Label 値加算
    /// </summary>
    public void AddParam(int param,bool countAnimation)　{
        // The amount is added to the target rather than the shown value, so several calls during
        // one count-up add together.
        SetParam(this.afterParam + param , countAnimation);
    }

	/// <summary>
	/// Label描画
	/// </summary>
    private void Repaint()
    {
        this.paramLabel.text = this.currentParam.ToString();
    }

}
