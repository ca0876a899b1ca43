/*
 * Draws each RangedFloat field in the Inspector as a two-handled slider between two read-only
 * value labels. The slider's limits come from the field's MinMaxRange attribute, or 0 to 1 if it
 * has none.
 */
using UnityEngine;
using UnityEditor;

[CustomPropertyDrawer(typeof(RangedFloat), true)]
public class RangedFloatDrawer : PropertyDrawer
{
    // Draw the property inside the given rect
    public override void OnGUI(Rect position, SerializedProperty property, GUIContent label)
    {
        label = EditorGUI.BeginProperty(position, label, property);
        position = EditorGUI.PrefixLabel(position, label);

        var minValue = property.FindPropertyRelative("minValue");
        var maxValue = property.FindPropertyRelative("maxValue");

        var minimum = minValue.floatValue;
        var maximum = maxValue.floatValue;
        var limitMin = 0.0f;
        var limitMax = 1.0f;

        // Only the first MinMaxRange attribute on the field is used.
        var attribute = (MinMaxRangeAttribute[])fieldInfo.GetCustomAttributes(typeof(MinMaxRangeAttribute), true);
        if (attribute.Length != 0)
        {
            limitMin = attribute[0].Min;
            limitMax = attribute[0].Max;
        }

        // Each label takes 40 pixels, trimmed off the slider's left and right ends, and shows two
        // decimals, so 0.5 appears as 0.50.
        GUI.Label(new Rect(position) { width = 40 }, new GUIContent(minimum.ToString("F2")));
        position.xMin += 40;

        var maxLabelRect = new Rect(position);
        maxLabelRect.xMin = maxLabelRect.xMax - 40;
        GUI.Label(maxLabelRect, new GUIContent(maximum.ToString("F2")));
        position.xMax -= 40;

        EditorGUI.BeginChangeCheck();
        EditorGUI.MinMaxSlider(position, ref minimum, ref maximum, limitMin, limitMax);

        // The values are written back only when the slider moved, so an untouched field stays
        // unmodified.
        if (EditorGUI.EndChangeCheck())
        {
            minValue.floatValue = minimum;
            maxValue.floatValue = maximum;
        }
        EditorGUI.EndProperty();
    }
}
