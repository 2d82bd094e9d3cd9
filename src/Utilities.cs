/*
 * Static helpers used across the UI, for Unity transform and texture handling, number formatting
 * for money and ratios, player level math and lookups of cultures and localization keys. Several
 * helpers read LocalizationManager, so their output depends on the current language. The money
 * formatters turn plain spaces into non-breaking spaces so an amount stays on one line, and
 * FormatMoneyForChipLabel builds on FormatMoneyDelimiter. The three level helpers share one XP
 * value: games times money won plus lost, integer-divided by 8000.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Utilities
{
    public static Texture2D TextureFromSprite(Sprite sprite)
    {
        // Only the widths are compared. A sprite narrower than its texture is copied into a new
        // mipmapped ARGB32 texture owned by the caller; otherwise the sprite's own texture is
        // returned. GetPixels needs the source texture to be readable.
        if (sprite.rect.width != sprite.texture.width)
        {
            var newTexture = new Texture2D((int)sprite.rect.width, (int)sprite.rect.height, TextureFormat.ARGB32, true);
            newTexture.filterMode = FilterMode.Bilinear;
            newTexture.wrapMode = TextureWrapMode.Clamp;
            Color[] newColors = sprite.texture.GetPixels((int)sprite.rect.x,
                (int)sprite.rect.y,
                (int)sprite.rect.width,
                (int)sprite.rect.height);
            newTexture.SetPixels(newColors);
            newTexture.Apply(true);
            return newTexture;
        }

        return sprite.texture;
    }

    public static void OpenLinkInNewWindow(string url)
    {
        Application.OpenURL(url);
    }

    public static void ExecuteGarvoTiaInterface(string moduleName, string action, string param)
    {
    }

    public static void DetectGameroom()
    {
    }

    public static void AddEventTrigger(GameObject go, EventTriggerType eventTriggerType, Action action)
    {
        EventTrigger trigger = go.GetComponent<EventTrigger>();
        if (trigger == null)
        {
            trigger = go.AddComponent<EventTrigger>();
        }

        // The EventTrigger component and the entry for this event type are reused if present. Each
        // call adds one more listener, so calling twice with the same action runs it twice.
        EventTrigger.Entry entry = trigger.triggers.Find(x => x.eventID == eventTriggerType);
        if (entry == null)
        {
            entry = new EventTrigger.Entry { eventID = eventTriggerType };
            entry.callback.AddListener(delegate { action(); });
            trigger.triggers.Add(entry);
        }
        else
        {
            entry.callback.AddListener(delegate { action(); });
        }
    }

    public static void ResetTransform(Transform tr)
    {
        tr.localPosition = Vector3.zero;
        tr.localScale = Vector3.one;
        tr.localRotation = Quaternion.identity;
    }

    public static void ResetOffset(RectTransform tr)
    {
        tr.offsetMin = Vector2.zero;
        tr.offsetMax = Vector2.zero;
    }

    public static void CopyRectTransform(RectTransform source, RectTransform target)
    {
        // Size fields such as sizeDelta and the offsets are not copied.
        target.localPosition = source.localPosition;
        target.localRotation = source.localRotation;
        target.localScale = source.localScale;
        target.anchorMax = source.anchorMax;
        target.anchorMin = source.anchorMin;
        target.pivot = source.pivot;
    }

    public static void ResetRectTransform(RectTransform tr)
    {
        tr.anchorMax = new Vector2(0.5f, 0.5f);
        tr.anchorMin = new Vector2(0.5f, 0.5f);
        tr.pivot = new Vector2(0.5f, 0.5f);
        // Runs after the anchor and pivot changes, leaving a centred element at its local origin
        // with unit scale and no rotation.
        Utilities.ResetTransform(tr);
    }

    public static string FormatMoneyDelimiter(long money, string delimeter = "undefined")
    {
        string str = String.Empty;
        string delimeterText = delimeter;
        // The text "undefined" marks that the localized delimiter is wanted; an empty delimiter
        // then falls back to a space.
        if (delimeterText == "undefined")
        {
            delimeterText = LocalizationManager.GetText("IDS_MONEY_DELIMITER");
        }
            
        string a = money.ToString();

        if (string.IsNullOrEmpty(delimeterText))
        {
            delimeterText = " ";
        }

        int i;
        // Takes three-digit groups from the right and puts the delimiter before each group except
        // one starting at index 0. For 1234567 with a space, i=4 gives " 567", i=1 gives " 234
        // 567", and i=-2 ends the loop.
        for (i = a.Length - 3; i >= 0; i -= 3)
        {
            str = i <= 0 ? a.Substring(i, 3) + str : delimeterText + a.Substring(i, 3) + str;
        }

        // Strings shorter than three characters never enter the loop, so 42 is returned unchanged.
        if (string.IsNullOrEmpty(str))
        {
            return money.ToString().Replace(" ", "\u00A0");
        }
        
        // Adds the leftover leading digits. For 1234567, |i| is 2, so 3-2=1 digit, "1", gives "1
        // 234 567". For 123456, i ends at -3 and nothing is added.
        if (Mathf.Abs(i) % 3 != 0)
        {
            str = a.Substring(0, 3 - Mathf.Abs(i)) + str;
        }
            
        return str.Replace(" ", "\u00A0");
    }
    
    public static string FormatMoneyShort(long money, string suffixFontStylePrefix = "", string suffixFontStylePostfix = "")
    {
        long low = 0;
        long high = 0;
        string symbols = string.Empty;
        string out_str = string.Empty;
        string[] symbols_map = { "P", "T", "G", "M", "K" }; 
        long division = (long)Math.Pow(10, 15);
        // Tries P, T, G, M and K with divisors from 10^15 down to 10^3 and stops at the first one
        // the amount reaches; low keeps one truncated decimal digit. 1234567 gives "1.2M" and 1500
        // gives "1.5K", while 2000 gives "2K" because a zero decimal is omitted.
        for (int i = 0; i < 5; ++i)
        {
            if (money < division)
            {
                division /= 1000;
                continue;
            }
            high = money / division;
            symbols = symbols_map[i];
            low = (money - high * division) / (division / 10);
            break;
        }

        // When no unit matched, division has dropped to 1 after five steps, so the amount is
        // printed as it is with no suffix, e.g. "999".
        if (division < 1000)
        {
            high = money;
        }
        
        out_str = out_str + high;
        if (low > 0)
        {
            out_str = out_str + "." + low;
        }

        // The style prefix and postfix wrap only the unit letter, and only when a prefix is given.
        if (suffixFontStylePrefix != "")
        {
            symbols = suffixFontStylePrefix + symbols + suffixFontStylePostfix;
        }
        
        out_str += symbols;
        return out_str.Replace(" ", "\u00A0");
    }
    
    public static string FormatMoneyForChipLabel(long money)
    {
        long high = 0;
        string symbols = string.Empty;
        string out_str = string.Empty;
        string[] symbols_map = { "M", "K" };
        long division = (long)Math.Pow(10, 8);
        // Amounts of at least 10^8 are shown in millions and those of at least 10^5 in thousands,
        // both truncated: 250000000 gives "250M" and 12345678 gives "12 345K" after grouping.
        // Smaller amounts leave division at 100 and are grouped in full, e.g. "99 999".
        for (int i = 0; i < 2; ++i)
        {
            if (money < division)
            {
                division /= 1000;
                continue;
            }
            high = money / (division / 100);
            symbols = symbols_map[i];
            break;
        }

        if (division < 100000)
        {
            high = money;
        }
        
        out_str = out_str + Utilities.FormatMoneyDelimiter(high);
        out_str += symbols;
        return out_str.Replace(" ", "\u00A0");
    }

    public static int CalculatePlayerLevel(int playerGames, long moneyWon, long moneyLost)
    {
        // Math.Log(Math.E, 2) is 1/ln 2, so this is floor(log2(2 + XP)): XP 0 gives level 1 and XP
        // 6 gives level 3. A negative log argument yields NaN, which maps to level 1.
        double level = Math.Floor(Math.Log(Math.E, 2) * Math.Log(2 + (playerGames * (moneyWon + moneyLost) / 8000)));
        if (double.IsNaN(level))
        {
            return 1;
        }
        
        return (int)level;
    }
    
    public static long CalculatePlayerXP(int playerGames, long moneyWon, long moneyLost)
    {
        return playerGames * (moneyWon + moneyLost) / 8000;
    }

    public static double CalculateNextLevelProgress(int playerGames, long moneyWon, long moneyLost)
    {
        double level = Math.Log(Math.E, 2) * Math.Log(2 + (playerGames * (moneyWon + moneyLost) / 8000));
        
        if (double.IsNaN(level))
        {
            return 0;
        }

        // Progress is where 2 + XP sits between the surrounding powers of two: XP 4 gives 6,
        // between 4 and 8, so 0.5. An exact power of two makes both bounds equal, and 0 is
        // returned.
        double lvlMax = Math.Pow(2, Math.Ceiling(level));
        double lvlMin = Math.Pow(2, Math.Floor(level));

        if (lvlMax - lvlMin == 0)
        {
            return 0;
        }
        
        double ready = Math.Pow(2, level);
        return (ready - lvlMin) / (lvlMax - lvlMin);
    }

    public static string GetPath(Transform tr)
    {
        if (tr == null)
        {
            return string.Empty;
        }

        string parent = Utilities.GetPath(tr.parent);
        // Recurses up to the root, so a button under Panel under Canvas yields
        // "Canvas/Panel/Button".
        return string.IsNullOrEmpty(parent) ? tr.name : parent + "/" + tr.name;
    }

    public static CultureInfo GetCultureInfo()
    {
        // Each call builds a new CultureInfo; unlisted language codes get en-US.
        switch (LocalizationManager.CurrentLanguage)
        {
            case "cs":
                return new CultureInfo("cs-CZ");
            case "de":
                return new CultureInfo("de-DE");
            case "en":
                return new CultureInfo("en-US");
            case "es":
                return new CultureInfo("es-ES");
            case "fr":
                return new CultureInfo("fr-FR");
            case "it":
                return new CultureInfo("it-IT");
            case "pl":
                return new CultureInfo("pl-PL");
            case "pt":
                return new CultureInfo("pt-PT");
            case "ru":
                return new CultureInfo("ru-RU");
            case "tr":
                return new CultureInfo("tr-TR");
            default:
                return new CultureInfo("en-US");
        }
    }

    public static int GameNumberToGG(int gameNumber)
    {
        // Game numbers not listed here map to 0.
        switch (gameNumber)
        {
            case 3000:
                return 108;
            case 3001:
                return 110;
            case 3006:
                return 109;
            default:
                return 0;
        }
    }
    
    public static string GameNumberToClientId(int gameNumber)
    {
        // Every game number other than 3001 gets the same id.
        return gameNumber == 3001 ? "omaha_1_android" : "pth_1_android";
    }

    private static Dictionary<string, int> arenaPriority = new Dictionary<string, int>
    {
        {"trial", 0},
        {"bronze", 1},
        {"silver", 2},
        {"golden", 3}
    };

    public static void GenerateAndSendScreenshot()
    {
        Singleton<SoundManager>.Instance.PlaySound(SoundName.camera_shutter, SoundType.SFX, "CONTEXT_GLOBAL");
        int screenshotWidth = Screen.width;
        int screenshotHeight = Screen.height;
        // Reads a screen-sized rectangle of the active render target into an RGB24 texture. The
        // texture is destroyed once encoded, since only the PNG bytes, passed on as Base64, are
        // used afterwards.
        Texture2D texture = new Texture2D(screenshotWidth, screenshotHeight, TextureFormat.RGB24, false);
        texture.ReadPixels(new Rect(0, 0, screenshotWidth, screenshotHeight), 0, 0);
        texture.Apply();
        byte[] pngData = texture.EncodeToPNG();
        UnityEngine.Object.Destroy(texture);
        Utilities.ExecuteGarvoTiaInterface("screenshot", "save", Convert.ToBase64String(pngData));
    }

    public static string FormatPercent(float value, float total)
    {
        // A total near zero yields "0%" instead of dividing; otherwise 1 of 3 rounds to "33%".
        if (Mathf.Abs(total) < float.Epsilon)
        {
            return "0%";
        }

        return Mathf.RoundToInt(100 * value / total) + "%";
    }
    
    public static string FormatFactor(float value, float total, int precision = 3)
    {
        if (Mathf.Abs(total) > float.Epsilon)
        {
            // Uses the current culture's decimal separator: 1 of 3 at precision 3 gives 0.333 in
            // en-US form. A zero total gives "-".
            return (value / total).ToString("F" + precision);
        }

        return "-";
    }

    public static string FormatVipBonusFactor(float factor)
    {
        if (Mathf.Approximately(factor, 1))
        {
            return "-";
        }

        // A factor of 1.25 gives "+25%"; one approximately equal to 1 shows "-".
        return "+" + Mathf.RoundToInt((factor - 1) * 100) + "%";
    }
    
    public static string GetVipBonusTicketIDS(string arena)
    {
        switch (arena)
        {
            case "bronze":
                return "IDS_MOBILE_BRONZE_ARENA_SHORT";
            case "silver":
                return "IDS_MOBILE_SILVER_ARENA_SHORT";
            case "golden":
                return "IDS_MOBILE_GOLDEN_ARENA_SHORT";
            default:
                // Unlisted arenas return the arena name upper-cased rather than a localization
                // key.
                return arena.ToUpper();
        }
    }

    public static string GetGameTypeIDS(GameType gameType)
    {
        switch (gameType)
        {
            case GameType.POKER_TEXAS:
                return "IDS_TEXAS_HOLDEM_LOW";
            case GameType.POKER_OMAHA:
                return "IDS_OMAHA_LOW";
            default:
                return string.Empty;
                
        }
    }
    
    public static bool IsCorrectPrize(TournamentPrizeType prizeType)
    {
        // Only these seven prize types count; any other returns false.
        switch (prizeType)
        {
            case TournamentPrizeType.ETP_GAME_CHIPS:
            case TournamentPrizeType.ETP_BUYIN:
            case TournamentPrizeType.ETP_GIFT_POINTS:
            case TournamentPrizeType.ETP_POKER_TICKET_BRONZE_ARENA:
            case TournamentPrizeType.ETP_POKER_TICKET_SILVER_ARENA:
            case TournamentPrizeType.ETP_POKER_TICKET_GOLDEN_ARENA:
            case TournamentPrizeType.ETP_VIP_POINTS:
                return true;
            default:
                return false;
        }
    }
}
