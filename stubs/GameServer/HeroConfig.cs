// The client's own config files the hero rules come from (Resources/Config, found as Wire finds msg_format):
// cortege_base rows, cortege_experience, cortege_advance_need(_other), cortege_advance_values, skill_base and
// the skill enhance costs. Read once, on first use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace GameServer
{
    public static class HeroConfig
    {
        static readonly object load = new object();
        static Dictionary<int, Dictionary<int, long>> corteges;
        static Dictionary<string, JsonElement> json = new Dictionary<string, JsonElement>();

        static string Resources()
        {
            string rel = Path.Combine("Config", "json_config", "msg_format.json");
            string dir = Environment.GetEnvironmentVariable("GAMESERVER_RESOURCES");
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); dir == null && d != null; d = d.Parent)
            {
                if (File.Exists(Path.Combine(d.FullName, "Resources", rel)))
                    dir = Path.Combine(d.FullName, "Resources");
            }
            return dir ?? "Resources";
        }

        // A cortege_base row by type id: column value by cortegePropertyDef number; null for an unknown type.
        public static Dictionary<int, long> Cortege(int typeId)
        {
            lock (load)
            {
                if (corteges == null)
                {
                    corteges = new Dictionary<int, Dictionary<int, long>>();
                    string[] lines = File.ReadAllLines(Path.Combine(Resources(), "Config", "csv_config", "cortege_base.csv"));
                    string[] header = lines[0].Split(',');
                    for (int i = 1; i < lines.Length; i++)
                    {
                        string[] cells = lines[i].Split(',');
                        if (cells.Length != header.Length)
                            continue;
                        Dictionary<int, long> row = new Dictionary<int, long>();
                        for (int c = 0; c < header.Length; c++)
                        {
                            double v;
                            if (double.TryParse(cells[c], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v))
                                row[int.Parse(header[c])] = (long)v;
                        }
                        corteges[(int)row[(int)cortegePropertyDef.typeId]] = row;
                    }
                }
                Dictionary<int, long> found;
                corteges.TryGetValue(typeId, out found);
                return found;
            }
        }

        public static long Cortege(int typeId, cortegePropertyDef column)
        {
            long v;
            Dictionary<int, long> row = Cortege(typeId);
            return row != null && row.TryGetValue((int)column, out v) ? v : 0;
        }

        // Config/json_config/<name>.json, parsed.
        public static JsonElement Json(string name)
        {
            lock (load)
            {
                JsonElement e;
                if (!json.TryGetValue(name, out e))
                {
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(Resources(), "Config", "json_config", name + ".json"))))
                        e = doc.RootElement.Clone();
                    json[name] = e;
                }
                return e;
            }
        }

        public static long Number(JsonElement e, string key)
        {
            JsonElement v;
            if (e.ValueKind != JsonValueKind.Object || !e.TryGetProperty(key, out v))
                return 0;
            return v.ValueKind == JsonValueKind.String ? long.Parse(v.GetString()) : v.GetInt64();
        }

        // cortege_experience: one row a level, from level 1.
        public static long NeedExp(int level)
        {
            JsonElement rows = Json("cortege_experience");
            return level >= 1 && level <= rows.GetArrayLength() ? Number(rows[level - 1], "need_exp") : 0;
        }

        public static long UpgradeSilver(int level)
        {
            JsonElement rows = Json("cortege_experience");
            return level >= 1 && level <= rows.GetArrayLength() ? Number(rows[level - 1], "need_exp") * Number(rows[level - 1], "silver_rate") : 0;
        }

        // cortege_advance_values.csv (CortegeAdvanceValues): type id, advance level, hp, physical attack, physical defence,
        // magic attack, magic defence, veracity, duck, talent...; the gains of every level up to the given one, by column.
        public static long[] AdvanceGains(int typeId, int advance)
        {
            long[] sum = new long[9];
            string file = Path.Combine(Resources(), "Config", "csv_config", "cortege_advance_values.csv");
            string[] lines = File.Exists(file) ? File.ReadAllLines(file) : new string[0];
            for (int i = 1; i < lines.Length; i++)
            {
                string[] cells = lines[i].Split(',');
                if (cells.Length < 9 || int.Parse(cells[0]) != typeId || int.Parse(cells[1]) > advance)
                    continue;
                for (int c = 2; c < 9; c++)
                    sum[c] += long.Parse(cells[c]);
            }
            return sum;
        }
    }
}
