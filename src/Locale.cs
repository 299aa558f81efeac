/*
 * Looks up a text key in Lang.localeDictionary and fills its placeholders from string parameters.
 * Bracketed segments pick one of three '|'-separated plural forms by a numeric parameter, other
 * segments take parameters in order, and leftover parameters fill whatever placeholders remain.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using System.Text.RegularExpressions;

public class Locale : MonoBehaviour {

    public static JsonData data;

    /// <summary>
    /// Only an explicit null skips the filling below, since a call with no extra arguments still
    /// passes an empty array. A key missing from the dictionary is used as the text itself.
    /// </summary>
    public static string Concat(string text, params string[] p) {
		if( p != null) {
			//replace if need
			if( Lang.localeDictionary.ContainsKey( text)) {
				text = Lang.localeDictionary[text];
			}
			// The capture group keeps each bracketed span as its own element, so "a [x|y|z] b"
			// becomes "a ", "[x|y|z]" and " b", and each is filled separately.
			string[] strings = Regex.Split( text, @"(\[.*\])");
			int p_iterator = 0;
			for( int i = 0; i < strings.Length; i++) {
				string sentece = strings[i];
				// The brackets are stripped and the next parameter is consumed; a non-numeric
				// parameter leaves this segment unchanged, brackets included.
				if( sentece.IndexOf('[') == 0) {
					sentece = sentece.Substring( 1, sentece.Length - 2);
					string[] strVm = sentece.Split( '|');

					string temp = p[p_iterator];
					p_iterator++;
					int number = 0;
					if( int.TryParse( temp, out number)) {
						int id = 0;
						// The form comes from the last digit, with 11 to 19 always taking form 2:
						// 21 gives form 0, 23 gives form 1, 12 and 5 give form 2. Only the first
						// %d of the chosen form is replaced.
						switch( number % 10) {
							case 1:
							{
								id = ((number % 100 < 11 || number % 100 > 19) ? 0 : 2);
								int index1 = strVm[id].IndexOf( "%d");
								strings[i] = strVm[id].Remove( index1, 2);
								strings[i] = strings[i].Insert( index1, temp);
							}
							break;
							case 2:
							{
								id = ((number % 100 < 11 || number % 100 > 19) ? 1 : 2);
								int index2 = strVm[id].IndexOf( "%d");
								strings[i] = strVm[id].Remove( index2, 2);
								strings[i] = strings[i].Insert( index2, temp);
							}
							break;
							case 3:
							{
								id = ((number % 100 < 11 || number % 100 > 19) ? 1 : 2);
								int index3 = strVm[id].IndexOf( "%d");
								strings[i] = strVm[id].Remove( index3, 2);
								strings[i] = strings[i].Insert( index3, temp);
							}
							break;
							case 4:
							{
								id = ((number % 100 < 11 || number % 100 > 19) ? 1 : 2);
								int index4 = strVm[id].IndexOf( "%d");
								strings[i] = strVm[id].Remove( index4, 2);
								strings[i] = strings[i].Insert( index4, temp);
							}
							break;
							default:
							{
								int index = strVm[2].IndexOf( "%d");
								strings[i] = strVm[2].Remove( index, 2);
								strings[i] = strings[i].Insert( index, temp);
							}
							break;
						}
					}
				} else {
					// Parameters are consumed while this segment still has a placeholder; a
					// parameter whose kind matches no remaining placeholder is used up without
					// being inserted.
					while( p_iterator < p.Length) {
						if( strings[i].Contains("%s") || strings[i].Contains("%d")) {
							string temp = p[p_iterator];
							p_iterator++;
							int number = 0;
							if( !int.TryParse( temp, out number)) {
								if( strings[i].Contains("%s")) {
									int index = strings[i].IndexOf("%s");
									strings[i] = strings[i].Remove( index, 2);
									strings[i] = strings[i].Insert( index, temp);
								}
							}
							if( int.TryParse( temp, out number)) {
								if( strings[i].Contains("%d")) {
									int index = strings[i].IndexOf("%d");
									strings[i] = strings[i].Remove( index, 2);
									strings[i] = strings[i].Insert( index, temp);
								}
							}
						} else {
							break;
						}
					}
				}
			}
			string re = string.Empty;
			for( int i = 0; i < strings.Length; i++) {
				re += strings[i];
			}
			// Each leftover parameter fills the first remaining %d and then the first remaining
			// %s, so one value can land in both.
			for( int i = p_iterator; i < p.Length; i++) {
				int index = re.IndexOf("%d");
				if( index >= 0) {
					re = re.Remove( index, 2);
					re = re.Insert( index, p[i]);
				}
				index = re.IndexOf("%s");
				if( index >= 0) {
					re = re.Remove( index, 2);
					re = re.Insert( index, p[i]);
				}
			}
			return re;
		}
		// With no parameters, placeholders are removed and spaces trimmed, so a translated "%d
		// coins" becomes "coins".
		if(Lang.localeDictionary.ContainsKey(text)) {
			string temp = Lang.localeDictionary[text];
			temp = temp.Replace( "%s", string.Empty);
			temp = temp.Replace( "%d", string.Empty);
			temp = temp.Trim(' ');
			return temp;
		}
		return text;
    }
}
