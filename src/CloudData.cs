/*
 * Holds the values read from a cloud recognition JSON reply: result code, status and transaction
 * id under VuforiaData, a top-level TargetWidth, and a nested TargetRecord parsed from the same
 * JSON. Fields are marked for Unity serialization.
 */
using UnityEngine;

namespace Albetia
{
	[System.Serializable]
	public class CloudData
	{
		[SerializeField]
		private string									result_code;
		[SerializeField]
		private string									status;
		[SerializeField]
		private string									transaction_id;
		[SerializeField]
		private int										targetWidth;
		[SerializeField]
		private TargetRecord							target_record = new TargetRecord();

		[System.Serializable]
		public class TargetRecord
		{
			[SerializeField]
			private int											width;
			[SerializeField]
			private int											height;
			[SerializeField]
			private string										reco_rating;
			[SerializeField]
			private string										name;
			[SerializeField]
			private int											tracking_rating;
			[SerializeField]
			private bool										active_flag;
			[SerializeField]
			private string										target_id;

			public TargetRecord()
			{
				
			}

			public void Parse(AlbetiaJSONValue json)
			{
				// A null node resets every record field: "NULL" for strings, 0 for numbers and
				// false for the flag.
				if (json.IsNullNode ())
				{
					width = 0;
					height = 0;
					reco_rating = "NULL";
					name = "NULL";
					tracking_rating = 0;
					active_flag = false;
					target_id = "NULL";
					return;
				}

				// Image size is read from the top level of the JSON passed in, before json is
				// rebound below.
				width = json.GetNode ("ImageWidth").GetInt ();
				height = json.GetNode ("ImageHeight").GetInt ();

				// Rebinds the local parameter to the VuforiaData.target_record subtree, so the
				// remaining reads use that node; the caller's reference is not changed.
				json = json.GetNode ("VuforiaData").GetNode ("target_record");

				reco_rating = json.GetNode ("reco_rating").GetString ("NULL");
				name = json.GetNode ("name").GetString ("NULL");
				tracking_rating = json.GetNode ("tracking_rating").GetInt ();
				active_flag = json.GetNode ("active_flag").GetBool (false);
				target_id = json.GetNode ("target_id").GetString ("NULL");
			}

			public int Width
			{
				get { return this.width; }
			}

			public int Height
			{
				get { return this.height; }
			}

			public string RecoRating
			{
				get { return this.reco_rating; }
			}

			public string Name
			{
				get { return this.name; }
			}

			public int TrackingRating
			{
				get { return this.tracking_rating; }
			}

			public bool Active
			{
				get { return this.active_flag; }
			}

			public string TargetID
			{
				get { return this.target_id; }
			}
		}

		public CloudData()
		{

		}

		public void Parse(AlbetiaJSONValue json)
		{
			// A null node resets only the three strings; targetWidth and target_record keep their
			// previous values.
			if (json.IsNullNode ())
			{
				result_code = "NULL";
				status = "NULL";
				transaction_id = "NULL";
				return;
			}

			result_code = json.GetNode ("VuforiaData").GetNode ("result_code").GetString ("NULL");
			status = json.GetNode ("VuforiaData").GetNode ("status").GetString ("NULL");
			transaction_id = json.GetNode ("VuforiaData").GetNode ("transaction_id").GetString ("NULL");
			// TargetWidth arrives as a string and is converted with int.Parse, so a non-numeric
			// value throws FormatException.
			targetWidth = int.Parse (json.GetNode ("TargetWidth").GetString ("0"));

			// The record gets the whole top-level JSON rather than the VuforiaData node because it
			// reads ImageWidth and ImageHeight from the top level itself.
			target_record.Parse (json);
		}

		public string Result
		{
			get { return this.result_code; }
		}

		public string Status
		{
			get { return this.status; }
		}

		public string TransactionID
		{
			get { return this.transaction_id; }
		}

		public int TargetWidth
		{
			get { return this.targetWidth; }
		}

		public TargetRecord Record
		{
			get { return this.target_record; }
		}

		public void Log()
		{
			
		}
	}
}
