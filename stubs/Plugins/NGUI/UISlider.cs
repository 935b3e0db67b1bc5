// Replaces NGUI (the engine's UI library): UISlider, a progress bar the player may set; with no touches here it is set only from code.
public class UISlider : UIProgressBar
{
}
