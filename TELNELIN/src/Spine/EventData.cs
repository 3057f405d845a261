using System;
using System.Text;
using System.IO;

namespace Spine {
	/*****************************************
	 * This class is used in the skeleton data 
	 * file dumping to serialize EventData instances.
	 */

	[System.Serializable]
	public class Event {
		public EventData Data;
		public int Int;
		public float Float;
		public string String;

		public Event(EventData data){
			Data = data;
		}
		/***
		 * This method reads the event values from an BinaryReader Object
		 * */
		public Event(BinaryReader reader){
			// Fields are read in the order PutBytes writes them: Int, Float, String. Data stays
			// null here.
			Int		= reader.ReadInt32 ();
			Float	= reader.ReadSingle ();
			String	= reader.ReadString ();

		}		

		/***
		 * This method writes all the event values into a BinaryWriter Object
		 * */
		public void PutBytes(BinaryWriter inStream){
			inStream.Write (Int);
			inStream.Write (Float);
			inStream.Write (String);			
		}
		
		/// <summary>
		/// Size of the PutBytes output, counted as 4 + 4 + ASCII bytes + 1; for "hit" that is 12. A
		/// null String throws.
		/// </summary>
		public int GetBinarySize(){
			int number = 0;

			// as we write a 4 byte integer
			number += 4;

			// as we write the 4 byte float
			number += 4;

			// as we write this number of chars in the string
			number += System.Text.Encoding.ASCII.GetByteCount(String) + 1;				
			
			return number;
		}

		public override string ToString() {
			return Data.name;
		}

		/// <summary>
		/// Compares only Int, Float and String, the last ordinally; Data is ignored.
		/// </summary>
		public bool Equals(EventData b) {
			return Int.Equals(b.Int) && Float.Equals(b.Float) && string.Equals(String, b.String, StringComparison.Ordinal);
		}
	}
	
	[System.Serializable]
	public class EventData {
		public string name;
		public int Int;
		public float Float;
		public string String;
		
		public EventData (string name) {
			if (name == null) throw new ArgumentNullException("name cannot be null.");
			this.name = name;
		}


		/// <summary>
		/// The name of the Event
		/// </summary>
		public string Name {
			get { return name; }
		}

		/// <summary>
		/// Returns the name of the Event
		/// </summary>
		public override string ToString() {
			return name;
		}
	}
}
