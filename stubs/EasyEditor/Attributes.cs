// Stand-in for EasyEditor (EasyEditor): inspector-layout attributes; they change nothing at run time.
using System;

namespace EasyEditor
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public class InspectorAttribute : Attribute
    {
        public string group;
        public bool foldable;
        public string rendererType;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class GroupsAttribute : Attribute
    {
        public readonly string[] groups;

        public GroupsAttribute(params string[] groups)
        {
            this.groups = groups;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class VisibilityAttribute : Attribute
    {
        public readonly string memberName;
        public readonly object value;

        public VisibilityAttribute(string memberName, object value)
        {
            this.memberName = memberName;
            this.value = value;
        }
    }
}
