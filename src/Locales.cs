/*
 * Holds English and Spanish string tables loaded from XML files under StreamingAssets, and
 * translates keys for the selected language. GetInstance creates the single instance on its first
 * call and loads both files at that point, so a missing or malformed file fails there. Translate
 * returns the key itself when the current table has no entry for it.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class LangItem
{
    [XmlAttribute]
    [SerializeField]
    public string key;

    [XmlAttribute]
    public string value;
}

public class Locales
{
    private static Locales instance;

    public Langs lang;
    private Dictionary<string, string> EN;
    private Dictionary<string, string> ES;

    public string pathEN = Application.dataPath + "/StreamingAssets/Langs/en.xml";
    public string pathES = Application.dataPath + "/StreamingAssets/Langs/es.xml";

    public static Locales GetInstance() {
        if (instance == null) {
            instance = new Locales();
            instance.EN = instance.Load(instance.pathEN);
            instance.ES = instance.Load(instance.pathES);
        }

        return instance;
    }

    Dictionary<string, string> Load(string path) {
        // Expects a root element named items that holds LangItem elements, with key and value as
        // XML attributes.
        XmlSerializer serializer = new XmlSerializer(typeof(LangItem[]), new XmlRootAttribute { ElementName = "items" });

        //load
        FileStream fs = new FileStream(path, FileMode.Open);
        byte[] data = new byte[fs.Length];
        fs.Read(data, 0, (int)fs.Length);
        fs.Close();
        MemoryStream reader = new MemoryStream(data);

        // DTDs are ignored and no external resolver is used while parsing.
        XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
        LangItem[] items = (LangItem[])serializer.Deserialize(XmlReader.Create(reader, settings));

        // ToDictionary throws on a repeated key, so each key may appear only once per file.
        return items.ToDictionary(i => i.key, i => i.value);
    }

    void Save(string path, Dictionary<string, string> dict) {
        XmlSerializer serializer = new XmlSerializer(typeof(LangItem[]), new XmlRootAttribute { ElementName = "items" });

        //save
        using (FileStream fs = File.Create(path)) {
            serializer.Serialize(fs, dict.Select(kv => new LangItem { key = kv.Key, value = kv.Value }).ToArray());
        }
    }

    public void SetLang(Langs lang) {
        this.lang = lang;
    }

    public string Translate(string key) {
        switch (lang) {
            case Langs.EN:
                if (EN.ContainsKey(key)) return EN[key];
                break;

            case Langs.ES:
                if (ES.ContainsKey(key)) return ES[key];
                break;
        }

        return key;
    }

    public enum Langs { EN, ES }
}
