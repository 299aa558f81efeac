/*
 * Sets up an arrow-shaped tip from the options hash of its base Tip and then starts it bobbing.
 * Initialize fetches the UIWidget first, then applies depth and text, then mirrors or rotates the
 * arrow for the chosen direction. Only after that does it build the tween, because CreatePosTween
 * reads both the widget size and the direction field.
 */
using System;
using UnityEngine;

public class ArrowUITip : Tip
{
    public enum Direction { Left, Top, Right, Bottom }

    public UILabel TextLabel;

    public Direction direction;

    private UIWidget widget;

    public override void Initialize(params object[] args)
    {
        base.Initialize(args);

        widget = gameObject.GetComponent<UIWidget>();

        // An explicit depth wins. Otherwise the tip goes one above the next free depth under
        // tipParent, and the label one above the tip so the text draws over the arrow. If there is
        // neither a depth entry nor a tipParent, the depths stay as authored.
        if(hash.Contains("depth"))
        {
            widget.depth = (int)hash["depth"];
        }
        else if(tipParent != null)
        {
            widget.depth = NGUITools.CalculateNextDepth(tipParent) + 1;
            if (TextLabel != null)
            {
                UIWidget labelWidget = TextLabel.GetComponent<UIWidget>();
                if (labelWidget != null)
                {
                    labelWidget.depth = widget.depth + 1;
                }
            }
        }

        if(hash.Contains("text"))
        {
            string text = (string) hash["text"];
            if(TextLabel != null)
            {
                TextLabel.text = text;
            }
        }

        if(hash.ContainsKey("dir"))
        {
            Direction dir = (Direction)hash["dir"];
            // Left mirrors the whole tip on x. The label is mirrored back so its text still reads
            // forwards, and it is right-aligned so the text grows away from the arrow.
            if(dir == Direction.Left)
            {
                Vector3 tmpScale = this.transform.localScale;
                tmpScale.x = -tmpScale.x;
                this.transform.localScale = tmpScale;

                if (TextLabel != null)
                {
                    tmpScale = TextLabel.transform.localScale;
                    tmpScale.x = -tmpScale.x;
                    TextLabel.transform.localScale = tmpScale;

                    TextLabel.alignment = NGUIText.Alignment.Right;

                    Vector3 pos = TextLabel.transform.localPosition;

                    TextLabel.pivot = UIWidget.Pivot.Right;

                    // Restoring the saved position keeps the label's anchor point where it was
                    // before the pivot change.
                    TextLabel.transform.localPosition = pos;
                }
            }
            else if (dir == Direction.Top)
            {
                // Top turns the art by 90 degrees about z and Bottom by -90, while Right keeps it
                // unrotated. Without a dir entry, direction keeps its inspector value and the
                // tween uses that.
                Vector3 tmpRot = this.transform.localEulerAngles;
                tmpRot.z = 90;
                this.transform.localEulerAngles = tmpRot;
            }
            else if (dir == Direction.Bottom)
            {
                Vector3 tmpRot = this.transform.localEulerAngles;
                tmpRot.z = -90;
                this.transform.localEulerAngles = tmpRot;
            }

            direction = dir;
        }

        TweenPosition tween = CreatePosTween();
        if (tween != null)
        {
            tween.PlayForward();
        }
    }

    private TweenPosition CreatePosTween()
    {
        TweenPosition tween = this.gameObject.AddComponent<TweenPosition>();
        tween.style = UITweener.Style.PingPong;
        tween.duration = 0.5f;

        // The tween runs from an offset start to a point further out and back, with PingPong
        // style, every 0.5 seconds.
        Vector3 startPos = transform.localPosition;
        Vector3 endPos = startPos;

        if(direction == Direction.Left)
        {
            // Start sits half the parent size plus half the arrow away, and the end a further
            // quarter of the arrow out. For example, Right with parentSize.x 200, width 80 and x 0
            // gives a tween from 140 to 160.
            startPos.x -= parentSize.x / 2.0f + widget.width / 2.0f;
            endPos.x = startPos.x - widget.width / 4.0f;
        }
        else if (direction == Direction.Right)
        {
            startPos.x += parentSize.x / 2.0f + widget.width / 2.0f;
            endPos.x = startPos.x + widget.width / 4.0f;
        }
        else if (direction == Direction.Top)
        {
            startPos.y += parentSize.y / 2.0f + widget.height / 2.0f;
            endPos.y = startPos.y + widget.height / 4.0f;
        }
        else if (direction == Direction.Bottom)
        {
            startPos.y -= parentSize.y / 2.0f + widget.height / 2.0f;
            endPos.y = startPos.y - widget.height / 4.0f;
        }

        tween.@from = startPos;
        tween.to = endPos;

        return tween;
    }

}
