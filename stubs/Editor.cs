// Stand-in for the Unity engine's editor (the host, not rebuilt here): an Inspector that prints
// what it draws, property drawers, serialized properties and the few GUI calls they make.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEngine
{
    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    public static class GUI
    {
        public static void Label(Rect position, GUIContent content) => Console.WriteLine($"  label at x {position.x:F0}: {content.text}");
    }
}

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Class)]
    public class CustomPropertyDrawer : Attribute
    {
        public readonly Type type;
        public readonly bool useForChildren;
        public CustomPropertyDrawer(Type type, bool useForChildren = false) { this.type = type; this.useForChildren = useForChildren; }
    }

    public abstract class PropertyDrawer
    {
        public FieldInfo fieldInfo { get; internal set; }
        public virtual void OnGUI(Rect position, SerializedProperty property, GUIContent label) { }
    }

    /// <summary>A field of an asset, or a field inside such a field; writing it writes into the asset.</summary>
    public class SerializedProperty
    {
        readonly object target;
        readonly FieldInfo member;
        readonly SerializedProperty parent;

        internal SerializedProperty(object target, FieldInfo field, SerializedProperty parent = null)
        {
            this.target = target;
            member = field;
            this.parent = parent;
        }

        object Value => member.GetValue(parent == null ? target : parent.Value);

        /// <summary>
        /// Writing sets the field at once by reflection, then writes each enclosing struct back up
        /// to the asset. In Unity, edits go to a SerializedObject and reach the asset only when the
        /// modified properties are applied.
        /// </summary>
        void Write(object value)
        {
            if (parent == null) { member.SetValue(target, value); return; }
            object owner = parent.Value;
            member.SetValue(owner, value);
            parent.Write(owner);
        }

        /// <summary>
        /// Only public fields of the property's type are found here, and an unknown name gives a
        /// property that throws when read. Unity also finds private serialized fields and returns
        /// null for an unknown path.
        /// </summary>
        public SerializedProperty FindPropertyRelative(string relativePropertyPath) =>
            new SerializedProperty(null, member.FieldType.GetField(relativePropertyPath), this);

        public float floatValue { get => (float)Value; set => Write(value); }
    }

    public static class EditorGUI
    {
        const float LabelWidth = 150;
        static bool changed;
        internal static (float min, float max)? drag;

        public static GUIContent BeginProperty(Rect totalPosition, GUIContent label, SerializedProperty property) => label;
        public static void EndProperty() { }

        public static Rect PrefixLabel(Rect totalPosition, GUIContent label)
        {
            GUI.Label(new Rect(totalPosition) { width = LabelWidth }, label);
            return new Rect(totalPosition) { xMin = totalPosition.x + LabelWidth };
        }

        /// <summary>
        /// Here only a drag queued for MinMaxSlider sets the flag, whereas in Unity a change to any
        /// control counts.
        /// </summary>
        public static void BeginChangeCheck() => changed = false;
        public static bool EndChangeCheck() => changed;

        /// <summary>A drag that the host queued moves the thumbs, clamped to the limits, and counts as a change.</summary>
        public static void MinMaxSlider(Rect position, ref float minValue, ref float maxValue, float minLimit, float maxLimit)
        {
            if (drag is (float min, float max))
            {
                minValue = Math.Clamp(min, minLimit, maxLimit);
                maxValue = Math.Clamp(max, minLimit, maxLimit);
                drag = null;
                changed = true;
            }
            Console.WriteLine($"  slider at x {position.x:F0} from {minLimit:F2} to {maxLimit:F2}, thumbs at {minValue:F2} and {maxValue:F2}");
        }
    }

    /// <summary>Prints an asset's serialized fields, or a scene object's components, as the Inspector window shows them.</summary>
    public static class Inspector
    {
        public static void Draw(Object target, string dragField = null, float min = 0, float max = 0)
        {
            if (target is GameObject go)
            {
                Console.WriteLine($"{go.name}: {(go.activeInHierarchy ? "active" : "inactive")}, at {go.transform.position}, facing {go.transform.forward}");
                foreach (var c in go.GetComponents<Component>().Where(c => !(c is Transform)))
                    Console.WriteLine($"  {c.GetType().Name}: {State(c)}");
                Console.WriteLine("  children: " + string.Join(", ", go.transform.children.Where(t => t.gameObject.activeSelf).Select(t => t.name)));
                return;
            }
            Console.WriteLine($"{target.name} ({target.GetType().Name})");
            var rect = new Rect(0, 0, 400, 18);
            var fields = target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            foreach (var f in fields.Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))))
            {
                rect.y += rect.height;
                var drawer = DrawerFor(f.FieldType);
                if (drawer == null) { Console.WriteLine($"  {f.Name}: {Format(f.GetValue(target))}"); continue; }
                drawer.fieldInfo = f;
                EditorGUI.drag = f.Name == dragField ? (min, max) : null;
                drawer.OnGUI(rect, new SerializedProperty(target, f), new GUIContent(f.Name));
            }
        }

        static PropertyDrawer DrawerFor(Type type) => AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "UnityEngine"))
            .SelectMany(a => a.GetTypes())
            .Where(d => typeof(PropertyDrawer).IsAssignableFrom(d) && d.GetCustomAttributes<CustomPropertyDrawer>()
                .Any(a => a.type == type || a.useForChildren && type.IsSubclassOf(a.type)))
            .Select(d => (PropertyDrawer)Activator.CreateInstance(d)).FirstOrDefault();

        /// <summary>A component's public fields and properties, below those that every component has.</summary>
        public static string State(Component c) => string.Join(", ", c.GetType()
            .GetMembers(BindingFlags.Instance | BindingFlags.Public)
            .Where(m => m.DeclaringType.IsSubclassOf(typeof(Component)) && (m is FieldInfo || m is PropertyInfo p && p.GetIndexParameters().Length == 0))
            .Select(m => m.Name + " " + Format(m is FieldInfo f ? f.GetValue(c) : ((PropertyInfo)m).GetValue(c))));

        public static string Format(object value) => value switch
        {
            null => "null",
            GameObject g => g ? $"{g.name} ({(g.activeSelf ? "on" : "off")})" : "null",
            Component c when !(c is Transform || c is MonoBehaviour) => c ? $"{c.name} ({c.GetType().Name}: {State(c)})" : "null",
            Object o => o ? o.name : "null",
            float f => f.ToString("G5"),
            string s => '"' + s + '"',
            IEnumerable e => "[" + string.Join(", ", e.Cast<object>().Select(Format)) + "]",
            _ => value.ToString()
        };
    }
}
