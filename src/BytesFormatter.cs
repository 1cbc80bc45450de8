using System;

namespace N3tShark
{
	public class BytesFormatter
	{
		private byte [] vb;
		private string [] vsDump;

		public BytesFormatter(byte [] vb)
		{
			this.vb = vb;
			this.CreateDumpStrings();
		}

		public BytesFormatter Clone()
		{
			return new BytesFormatter(vb);
		}

		private void CreateDumpStrings()
		{
			int iLength = vb.Length;
			// Rounds up so a partial last row gets a line, e.g. 17 bytes give 2 lines and 0 bytes
			// give none.
			int iStringsLength = (iLength + 15)/16;
			vsDump = new string[iStringsLength];

			for(int i = 0; i < iStringsLength; i++)
			{
				string strAddress;
				string strChars;
				string strHexCodes;
				int j;

				strChars = "";
				strHexCodes = "";
				strAddress = (i*16).ToString("x4") + " "; 
				for(j = 0; j < 16 && i*16 + j < vb.Length; j++)
				{
					strHexCodes += vb[i*16 + j].ToString("x2").ToUpper() + " ";
					// Each byte is shown as the char of the same code, a control byte as '.'.
					strChars += char.IsControl((char)vb[i*16 + j]) ? '.' : (char)vb[i*16 + j];
				}

				// With two spaces between fields, a full row is 4 + 2 + 48 + 1 + 16 = 71
				// characters.
				vsDump[i] = strAddress + " " + strHexCodes + " " + strChars;
			}
		}

		/// <summary>
		/// Gets the formatted string of bytes.
		/// </summary>
		public string ToFormattedString()
		{
			// Repeated string concatenation; the cost grows with the square of the number of
			// lines.
			string buffer = "";
			buffer += "---- BEGIN DUMP ----";
			buffer += System.Environment.NewLine;
			for(int i = 0; i < this.Count; i++)
				buffer += this.vsDump[i] + System.Environment.NewLine;

			buffer += "---- END DUMP ------";
			buffer += System.Environment.NewLine;

			return buffer;
		}

		/// <summary>
		/// Gets the formatted line of bytes on specified index.
		/// </summary>
		public string this[int i]
		{
			get 
			{
				if((i < 0) || (i >= this.Count))
					throw new Exception("Index is incorrect!");
				return this.vsDump[i]; 
			}
		}

		/// <summary>
		/// Gets count of lines of bytes.
		/// </summary>
		public int Count
		{
			get { return this.vsDump.Length; }
		}

		/// <summary>
		/// Gets raw values of bytes.
		/// </summary>
		public byte [] Values
		{
			get { return this.vb; }
		}
	}
}
