// How FormatLine places its row of widgets: LEFT leaves the row starting at 0, CENTER centres it on 0.
public enum WidgetAlignment
{
	LEFT,
	CENTER
}
