/*
 * Fills a list of T from a tab-separated text asset in Resources. The first line names the
 * columns, and each later non-empty line becomes a new T whose properties named by those columns
 * receive its cells as strings.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// マスターのテーブル. Resources のタブ区切りテキストを読み、1行目の列名で各行のプロパティを埋める.
/// </summary>
public class MasterTableBase<T> where T : MasterBase, new()
{
	public List<T> All { get; private set; }

	public void Load(string path)
	{
		// Each Load starts a new list, so rows from an earlier load are dropped.
		All = new List<T>();
		TextAsset textAsset = Resources.Load<TextAsset>(path);
		string[] lines = textAsset.text.Replace("\r", "").Split('\n');
		string[] header = lines[0].Split('\t');
		for (int i = 1; i < lines.Length; i++)
		{
			if (lines[i] == string.Empty)
			{
				continue;
			}
			string[] cells = lines[i].Split('\t');
			T row = new T();
			// Cells past the header are ignored, and a short line leaves its last properties
			// unset; columns with no property of that name are skipped.
			for (int j = 0; j < header.Length && j < cells.Length; j++)
			{
				typeof(T).GetProperty(header[j])?.SetValue(row, cells[j]);
			}
			All.Add(row);
		}
	}
}
