using System;
using System.Collections.Generic;

/// <summary>
/// One entry of the role's skill_list message, kept as sent; a key the server left out reads as 0.
/// </summary>
public class SkillProperty
{
    public Dictionary<string, object> skillData = new Dictionary<string, object>();

    private int Get(string key)
    {
        object value;
        if (!skillData.TryGetValue(key, out value) || value == null)
        {
            return 0;
        }
        return Convert.ToInt32(value);
    }

    public int TypeID { get { return Get("type_id"); } }
    public int Level { get { return Get("level"); } }
    public int LearnState { get { return Get("learn_state"); } }
}
