// Stand-in for NGUI's UIScrollBar: a progress bar that shows the scroll position of a scroll view.
public class UIScrollBar : UIProgressBar
{
}
