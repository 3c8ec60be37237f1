/*
 * Loads word and title tables from comma-separated files and filters them by type or text. Each
 * loader uses the path under Assets when that file exists and otherwise falls back to the release
 * path; both paths are relative to the working directory.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System;
using System.Linq;

[Serializable]
public class Word
{
    public int id;
    public int type;
    public string text;
    public float weight;
}

[Serializable]
public class Title
{
    public int id;
    public string author;
    public string subTitle;
    public int type;
    public int state;
}

public class WordUtils
{
    public static string dictFilePath = @"./Assets/data.csv";
    public static string releaseDictFilePath = @"./data.csv";
    public static string titleFilePath = @"./Assets/titles.csv";
    public static string realeaseTitleFilePath = @"./titles.csv";

    public static List<Word> loadWords() {
        List<Word> words = new List<Word>();
        StreamReader sr = File.Exists(dictFilePath) ? new StreamReader(dictFilePath, Encoding.UTF8) : null;
        if (sr == null) sr = new StreamReader(releaseDictFilePath, Encoding.UTF8);
        // Skips the header line. Rows are split at every comma, so a field cannot contain one, and
        // a row that is too short or has a non-numeric field throws.
        string line = sr.ReadLine();
        while ((line = sr.ReadLine()) != null)
        {
            string[] items = line.Split(',');
            Word word = new Word();
            word.id = int.Parse(items[0]);
            word.type = int.Parse(items[1]);
            word.text = items[2];
            // Invariant culture keeps the dot as the decimal separator whatever the system locale.
            word.weight = float.Parse(items[3], System.Globalization.CultureInfo.InvariantCulture);
            words.Add(word);
        }
        sr.Close();
        return words;
    }

    public static List<Title> loadTitles()
    {
        List<Title> titles = new List<Title>();
        // Same reading scheme as loadWords, with the columns id, author, subtitle, type and state.
        StreamReader sr = File.Exists(titleFilePath) ? new StreamReader(titleFilePath, Encoding.UTF8) : null;
        if (sr == null) sr = new StreamReader(realeaseTitleFilePath, Encoding.UTF8);
        string line = sr.ReadLine();
        while ((line = sr.ReadLine()) != null)
        {
            string[] items = line.Split(',');
            Title title = new Title();
            title.id = int.Parse(items[0]);
            title.author = items[1];
            title.subTitle = items[2];
            title.type = int.Parse(items[3]);
            title.state = int.Parse(items[4]);
            titles.Add(title);
        }
        sr.Close();
        return titles;
    }

    public static List<Title> findTitlesByType(int type, List<Title> titles)
    {
        List<Title> rtValue = new List<Title>();
        foreach (Title title in titles)
        {
            if (title.type == type)
            {
                rtValue.Add(title);
            }
        }
        return rtValue;
    }

    public static List<Word> findWordsByType(int type, List<Word> words)
    {
        List<Word> wordsTemp = new List<Word>();
        foreach (Word word in words)
        {
            if (word.type == type) wordsTemp.Add(word);
        }
        // Matches come back with the highest weight first.
        return wordsTemp.OrderByDescending(s => s.weight).ToList();
    }

    /// <summary>
    /// Compares text exactly and case-sensitively, so several entries of different types can match.
    /// </summary>
    public static List<Word> findWordsByText(string text, List<Word> words)
    {
        List<Word> rtValue = new List<Word>();
        foreach (Word word in words)
        {
            if (word.text == text) rtValue.Add(word);
        }
        return rtValue;
    }
}
