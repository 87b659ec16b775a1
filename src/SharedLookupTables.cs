/*
 * Declares two static string-to-int dictionaries, both null until assigned.
 */
using System.Collections.Generic;

internal class SharedLookupTables {
	internal static Dictionary<string,int> primaryTable;
	internal static Dictionary<string,int> secondaryTable;
}
