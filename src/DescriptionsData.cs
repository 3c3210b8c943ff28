using System;

/// <summary>
/// The texts of Resources/Langbase.json: each code holds one item per language ("EN", "RU").
/// </summary>
[Serializable]
public class DescriptionsData
{
    public Description[] descriptions;
}

[Serializable]
public class Description
{
    public string descriptionCode;
    public DescriptionItem[] descriptionItems;
}

[Serializable]
public class DescriptionItem
{
    public string language;
    public string descriptionItem;
}
