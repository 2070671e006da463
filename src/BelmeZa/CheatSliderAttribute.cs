namespace BelmeZa
{
    /// <summary>
    /// A cheat whose numeric argument is picked on a slider from MinSlider to MaxSlider.
    /// DefaultValue is the starting slider position, from 0 to 1.
    /// </summary>
    public class CheatSliderAttribute : CheatAttribute
    {
        public CheatSliderAttribute(string aCategory, string aTitle, float aMinSlider, float aMaxSlider, float aDefaultValue) : base(aCategory, aTitle)
        {
            MinSlider = aMinSlider;
            MaxSlider = aMaxSlider;
            DefaultValue = aDefaultValue;
        }

        public float MinSlider { get; private set; }

        public float MaxSlider { get; private set; }

        public float DefaultValue { get; private set; }
    }
}
