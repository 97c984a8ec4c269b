/*
 * Looks texts up by key in a fixed one-entry table, and the language code is always ZH-CN.
 */
using System.Collections.Generic;

public class TranslationBase
{
    public static TranslationBase Instance = new TranslationBase();
    static readonly Dictionary<string, string> s_texts = new Dictionary<string, string> { { "NEW_SKIN", "新皮肤" } };

    public static string LanguageCode()
    {
        return "ZH-CN";
    }

    public string GetTranslationFor(string key)
    {
        string text;
        // Unknown keys pass through unchanged, so GetTranslationFor("X") gives "X".
        return s_texts.TryGetValue(key, out text) ? text : key;
    }
}
