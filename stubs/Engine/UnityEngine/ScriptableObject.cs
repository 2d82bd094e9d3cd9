// Stand-in for Unity's UnityEngine.ScriptableObject: a data asset; CreateInstance fills its serialized fields
// with blanks as a missing asset file would.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so;
            try
            {
                so = (ScriptableObject)Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                so = (ScriptableObject)RuntimeHelpers.GetUninitializedObject(type);
            }
            so.name = type.Name;
            Placeholders.Fill(so, null);
            Messages.Send(so, "Awake");
            Messages.Send(so, "OnEnable");
            return so;
        }
    }
}
