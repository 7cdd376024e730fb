// MUI_Slider along the local Y axis.
public class MUI_SliderVertical : MUI_Slider
{
	protected override int Axis
	{
		get { return 1; }
	}
}
