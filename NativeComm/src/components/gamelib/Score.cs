using System;
using System.Collections.Generic;

namespace NativeComm.components.gamelib{
	
	public class Score
	{
		/// <summary>
		/// The score value.
		/// </summary>
		public readonly long score;
		
		/// <summary>
		/// The rank of this score. 1 is best rank.
		/// </summary>
		public readonly int rank;
		
		/// <summary>
		/// A value from 0 to 100 representing the ratio of the total number of scores, which this
		/// score is better then.
		/// </summary>
		public readonly double percent;
		
		/// <summary>
		/// id of the submitter of the score
		/// </summary>
		public readonly string userId;
		
		/// <summary>
		/// user name of the submitter of the score
		/// </summary>
		public readonly string userName;
		
	
	/// <summary>
	/// A null dictionary yields all defaults: score 0, rank 0, percent 0.0, and null user fields.
	/// </summary>
	public Score(Dictionary<string,object> data) {
		if(data == null)
			return;
		object pVal;
		// A missing key leaves its field at the default. A present value of an unlisted numeric
		// type also gives 0.
		if(data.TryGetValue("p", out pVal)){
			if(pVal is float) percent = Convert.ToDouble((float)pVal);
			else if(pVal is double) percent = (double)pVal;
			else if(pVal is int) percent = Convert.ToDouble((int)pVal);
			else if(pVal is long) percent = Convert.ToDouble((long)pVal);
			else percent = 0.0;
		}

		object rVal;
		if(data.TryGetValue("r", out rVal)){
			// Converting a long rank throws OverflowException when it lies outside the int range.
			if(rVal is long) rank = Convert.ToInt32((long)rVal);
			else if(rVal is int) rank = (int)rVal;
			else rank = 0;
		}

		object sVal;
		if(data.TryGetValue("s", out sVal)){
			if(sVal is long) score = (long)sVal;
			else if(sVal is int) score = Convert.ToInt64((int)sVal);
			else score = 0L;
		}

		object uVal;
		// A "u" or "i" value that is not a string throws InvalidCastException.
		if(data.TryGetValue("u", out uVal)){
			userName = (string)uVal;
		}

		object iVal;
		if(data.TryGetValue("i", out iVal)){
			userId = (string)iVal;
		}
	}
	}
}
