using System.Windows;
using System.Windows.Controls;

namespace BriroNex.Controls
{
    /// <summary>
    /// A button with rounded corners; it is drawn dimmed while disabled.
    /// </summary>
    public class RadiusedButton : Button
    {
        public RadiusedButton()
        {
            // The name "_Border" lets the disabled trigger's setter find this border by its
            // TargetName.
            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border), "_Border");
            border.SetValue(Border.CornerRadiusProperty, new CornerRadius(6));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            border.SetValue(Border.PaddingProperty, new TemplateBindingExtension(PaddingProperty));

            FrameworkElementFactory content = new FrameworkElementFactory(typeof(ContentPresenter));
            // The ContentPresenter is always centred, so HorizontalContentAlignment and
            // VerticalContentAlignment set on the button have no effect.
            content.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            content.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            border.AppendChild(content);

            // Dim the button while it is disabled
            Trigger disabled = new Trigger { Property = IsEnabledProperty, Value = false };
            // Opacity on the border dims the whole visual tree, the content included, since the
            // content is the border's child.
            disabled.Setters.Add(new Setter(OpacityProperty, 0.5, "_Border"));

            ControlTemplate template = new ControlTemplate(typeof(Button));
            template.VisualTree = border;
            template.Triggers.Add(disabled);
            // A template set here is a local value, so it wins over any Template setter in a Style
            // applied to the button.
            Template = template;
        }
    }
}
