/*
 * Keeps a fixed table of per-class attribute bonuses as one JSON string in a static field; nothing
 * here parses or changes it, so any reader must decode the text itself.
 */
namespace DataCSharp
{
 	class bond
	{
		/// <summary>
		/// The constructor sets no state; the table belongs to the type and is read as bond.txt
		/// without an instance.
		/// </summary>
		public bond()
		{
		}
		/// <summary>
		/// The JSON object has nine entries, each keyed by the same string as its class_id field
		/// and holding attribute1 through attribute6. Each attribute is an array whose first item
		/// is a stat name and whose remaining items are numbers written as strings. hp, atk, def1
		/// and def2 carry one value. critical, evade, anti_critical and anti_evade carry two, and
		/// in each such pair the second is the first divided by 50, for example 80 with 1.6 and 160
		/// with 3.2.
		/// </summary>
		public static string txt =  "{\"1001\":{\"class_id\":\"1001\",\"attribute1\":[\"hp\",\"0.075\"],\"attribute2\":[\"def2\",\"0.05\"],\"attribute3\":[\"anti_critical\",\"80\",\"1.6\"],\"attribute4\":[\"atk\",\"0.1\"],\"attribute5\":[\"def1\",\"0.075\"],\"attribute6\":[\"anti_evade\",\"160\",\"3.2\"]},\"1101\":{\"class_id\":\"1101\",\"attribute1\":[\"hp\",\"0.075\"],\"attribute2\":[\"def1\",\"0.05\"],\"attribute3\":[\"evade\",\"120\",\"2.4\"],\"attribute4\":[\"atk\",\"0.1\"],\"attribute5\":[\"def2\",\"0.075\"],\"attribute6\":[\"critical\",\"120\",\"2.4\"]},\"2001\":{\"class_id\":\"2001\",\"attribute1\":[\"hp\",\"0.05\"],\"attribute2\":[\"anti_evade\",\"160\",\"3.2\"],\"attribute3\":[\"def2\",\"0.05\"],\"attribute4\":[\"atk\",\"0.125\"],\"attribute5\":[\"critical\",\"80\",\"1.6\"],\"attribute6\":[\"def1\",\"0.075\"]},\"2101\":{\"class_id\":\"2101\",\"attribute1\":[\"hp\",\"0.05\"],\"attribute2\":[\"critical\",\"160\",\"3.2\"],\"attribute3\":[\"def1\",\"0.075\"],\"attribute4\":[\"atk\",\"0.125\"],\"attribute5\":[\"anti_evade\",\"80\",\"1.6\"],\"attribute6\":[\"def2\",\"0.05\"]},\"4001\":{\"class_id\":\"4001\",\"attribute1\":[\"hp\",\"0.05\"],\"attribute2\":[\"critical\",\"160\",\"3.2\"],\"attribute3\":[\"def1\",\"0.05\"],\"attribute4\":[\"atk\",\"0.125\"],\"attribute5\":[\"anti_evade\",\"80\",\"1.6\"],\"attribute6\":[\"def2\",\"0.075\"]},\"4101\":{\"class_id\":\"4101\",\"attribute1\":[\"hp\",\"0.05\"],\"attribute2\":[\"anti_evade\",\"160\",\"3.2\"],\"attribute3\":[\"def2\",\"0.075\"],\"attribute4\":[\"atk\",\"0.125\"],\"attribute5\":[\"critical\",\"80\",\"1.6\"],\"attribute6\":[\"def1\",\"0.05\"]},\"5001\":{\"class_id\":\"5001\",\"attribute1\":[\"hp\",\"0.1\"],\"attribute2\":[\"def2\",\"0.05\"],\"attribute3\":[\"anti_critical\",\"120\",\"2.4\"],\"attribute4\":[\"def1\",\"0.1\"],\"attribute5\":[\"atk\",\"0.05\"],\"attribute6\":[\"anti_evade\",\"120\",\"2.4\"]},\"5101\":{\"class_id\":\"5101\",\"attribute1\":[\"hp\",\"0.1\"],\"attribute2\":[\"def1\",\"0.05\"],\"attribute3\":[\"evade\",\"120\",\"2.4\"],\"attribute4\":[\"def2\",\"0.1\"],\"attribute5\":[\"atk\",\"0.05\"],\"attribute6\":[\"critical\",\"120\",\"2.4\"]},\"6001\":{\"class_id\":\"6001\",\"attribute1\":[\"hp\",\"0.1\"],\"attribute2\":[\"def1\",\"0.075\"],\"attribute3\":[\"critical\",\"80\",\"1.6\"],\"attribute4\":[\"def2\",\"0.075\"],\"attribute5\":[\"atk\",\"0.05\"],\"attribute6\":[\"anti_evade\",\"80\",\"1.6\"]}}";
	}
}
