// Stands in for the SetProperty inspector attribute: it only names the property a field feeds.
using UnityEngine;

public class SetPropertyAttribute : PropertyAttribute
{
    public SetPropertyAttribute(string name)
    {
        Name = name;
    }

    public string Name { get; private set; }
}
