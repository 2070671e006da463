using System;

namespace BelmeZa
{
    /// <summary>
    /// Marks a static method as a cheat, listed under its category with its title. A method marked
    /// with aIsValidation set returns whether the cheat of the same title can be used now.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CheatAttribute : Attribute
    {
        public CheatAttribute(string aCategory, string aTitle, bool aIsValidation = false)
        {
            Category = aCategory;
            Title = aTitle;
            IsValidation = aIsValidation;
        }

        public string Category { get; private set; }

        public string Title { get; private set; }

        public bool IsValidation { get; private set; }
    }
}
