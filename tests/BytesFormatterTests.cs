/*
 * Checks BytesFormatter's dump rows: sixteen bytes each behind a hex offset, dots for control
 * bytes, an exception past the last row, and only the begin and end markers for no bytes.
 */
using System;
using Xunit;

namespace N3tShark
{
	public class BytesFormatterTests
	{
		[Fact]
		public void RowsHoldSixteenBytesEach()
		{
			byte [] vb = new byte[17];
			for(int i = 0; i < vb.Length; i++)
				vb[i] = (byte)('A' + i);
			BytesFormatter bf = new BytesFormatter(vb);
			Assert.Equal(2, bf.Count);
			Assert.Equal(71, bf[0].Length);
			// Byte 16 is 'A' + 16, which is 'Q' or 0x51, at offset 0x10.
			Assert.Equal("0010  51  Q", bf[1]);
			Assert.Throws<Exception>(() => bf[2]);
		}

		[Fact]
		public void NoBytesGiveNoRows()
		{
			BytesFormatter bf = new BytesFormatter(new byte[0]);
			Assert.Equal(0, bf.Count);
			Assert.Equal("---- BEGIN DUMP ----" + Environment.NewLine + "---- END DUMP ------" + Environment.NewLine, bf.ToFormattedString());
		}

		[Fact]
		public void ControlBytesShowAsDots()
		{
			Assert.Equal("0000  0A 41 00  .A.", new BytesFormatter(new byte[] { 0x0A, 0x41, 0x00 })[0]);
		}
	}
}
