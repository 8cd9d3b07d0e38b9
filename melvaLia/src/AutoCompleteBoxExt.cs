/*
 * Finds the TextBox inside an AutoCompleteBox by searching its descendants for one named "Text".
 */
using System.Windows.Controls;
using Infragistics.Windows;

namespace melvaLia.GUI
{
  public static class AutoCompleteBoxExt
  {
    public static TextBox GetUnderlyingTextBox(this AutoCompleteBox acb)
    {
      return Utilities.GetDescendantFromType<TextBox>(acb, false, dpo => dpo.Name == "Text");
    }
  }
}
