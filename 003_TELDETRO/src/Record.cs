/*
 * Unpacks two identity bytes and a flag byte into an Id, a Category, three flags and a Kind, then
 * looks the Id up through the shared SQLite connection to fill Title, Subtitle and Description.
 * Found reports whether a matching row was read. The other two constructors only set defaults and
 * do no lookup. After the first query, lookup errors become placeholder text rather than
 * exceptions.
 */
using System.Data.SQLite;

public sealed class Record
{
	public Record()
	{
		this.Id = string.Empty;
		this.Code = string.Empty;
		this.Prefix = string.Empty;
		this.Category = string.Empty;
		this.Title = string.Empty;
		this.Subtitle = string.Empty;
		this.Description = string.Empty;
		this.Found = false;
		this.IsSecure = false;
		this.IsPrimary = false;
		this.IsReadOnly = false;
		this.Kind = string.Empty;
	}

	public Record(string id)
	{
		this.Id = id;
		this.Code = string.Empty;
		this.Prefix = string.Empty;
		this.Title = string.Empty;
		this.Subtitle = string.Empty;
		this.Description = string.Empty;
		this.Found = false;
		this.IsSecure = false;
		this.IsPrimary = false;
		this.IsReadOnly = false;
		this.Kind = string.Empty;
	}

	/// <summary>
	/// Prefix and Code are formatted straight from the raw bytes. The bit fields below build Id and
	/// the remaining fields.
	/// </summary>
	public Record(byte first, byte second, byte flags)
	{
		this.Prefix = first.ToString(StringTable.lo(-1675255699)) + second.ToString(StringTable.lo(-1675255699));
		this.Code = this.Prefix + StringTable.lo(-1675245258) + flags.ToString(StringTable.lo(-1675255699)) + StringTable.lo(-1675256985);
		int num = 0;
		this.Id = string.Empty;
		// The top two bits of first choose the leading text of Id. For example, first = 181
		// (10110101) gives (181 & 192) >> 6 = 2.
		num = (first & 192) >> 6;
		switch (num)
		{
		case 0:
			this.Id += StringTable.lo(-1675280826);
			break;
		case 1:
			this.Id += StringTable.lo(-1675280818);
			break;
		case 2:
			this.Id += StringTable.lo(-1675280810);
			break;
		case 3:
			this.Id += StringTable.lo(-1675280802);
			break;
		}
		// Bits 4 and 5 of first choose Category. For 181 this is (181 & 48) >> 4 = 3.
		num = (first & 48) >> 4;
		switch (num)
		{
		case 0:
			this.Category = StringTable.lo(-1675280794);
			break;
		case 1:
			this.Category = StringTable.lo(-1675280772);
			break;
		case 2:
			this.Category = StringTable.lo(-1675280865);
			break;
		case 3:
			this.Category = StringTable.lo(-1675280835);
			break;
		}
		// The low six bits include bits 4 and 5 again, so those bits count both in Category and in
		// this number. For 181, 181 & 63 = 53 is appended, then second.
		num = first & 63;
		this.Id += num.ToString(StringTable.lo(-1675255699));
		this.Id += second.ToString(StringTable.lo(-1675255699));
		// Bits 7, 6 and 5 of flags set IsPrimary, IsSecure and IsReadOnly. For example, flags =
		// 163 (10100011) gives true, false, true.
		num = (flags & 128) >> 7;
		if (num != 0)
		{
			if (num == 1)
			{
				this.IsPrimary = true;
			}
		}
		else
		{
			this.IsPrimary = false;
		}
		num = (flags & 64) >> 6;
		if (num != 0)
		{
			if (num == 1)
			{
				this.IsSecure = true;
			}
		}
		else
		{
			this.IsSecure = false;
		}
		num = (flags & 32) >> 5;
		if (num != 0)
		{
			if (num == 1)
			{
				this.IsReadOnly = true;
			}
		}
		else
		{
			this.IsReadOnly = false;
		}
		// The low five bits (0 to 31) pick Kind. For 163, 163 & 31 = 3; values 14 to 31 all take
		// the default text.
		num = flags & 31;
		switch (num)
		{
		case 0:
			this.Kind = StringTable.lo(-1675280697);
			break;
		case 1:
			this.Kind = StringTable.lo(-1675280679);
			break;
		case 2:
			this.Kind = StringTable.lo(-1675280658);
			break;
		case 3:
			this.Kind = StringTable.lo(-1675280750);
			break;
		case 4:
			this.Kind = StringTable.lo(-1675280706);
			break;
		case 5:
			this.Kind = StringTable.lo(-1675280538);
			break;
		case 6:
			this.Kind = StringTable.lo(-1675280626);
			break;
		case 7:
			this.Kind = StringTable.lo(-1675280593);
			break;
		case 8:
			this.Kind = StringTable.lo(-1675280445);
			break;
		case 9:
			this.Kind = StringTable.lo(-1675280410);
			break;
		case 10:
			this.Kind = StringTable.lo(-1675280498);
			break;
		case 11:
			this.Kind = StringTable.lo(-1675280450);
			break;
		case 12:
			this.Kind = StringTable.lo(-1675281298);
			break;
		case 13:
			this.Kind = StringTable.lo(-1675281396);
			break;
		default:
			this.Kind = StringTable.lo(-1675281360);
			break;
		}
		using SQLiteCommand sqliteCommand = new SQLiteCommand();
		// The lookup text is built by placing the decoded Id between two fixed parts.
		sqliteCommand.CommandText = StringTable.lo(-1675281213) + this.Id + StringTable.lo(-1675236530);
		// This uses the shared connection AppState.DbConnection. This first query runs outside any
		// try, so its exceptions leave the constructor.
		sqliteCommand.Connection = AppState.DbConnection;
		SQLiteDataReader sqliteDataReader = sqliteCommand.ExecuteReader();
		// This first reader only tests for rows and is closed at once. The same command runs again
		// below to read the values.
		bool hasRows = sqliteDataReader != null && sqliteDataReader.HasRows;
		sqliteDataReader.Close();
		if (!hasRows)
		{
			this.Title = StringTable.lo(-1675281279);
			this.Found = false;
		}
		else
		{
			try
			{
				if (hasRows)
				{
					sqliteCommand.CommandText = StringTable.lo(-1675281213) + this.Id + StringTable.lo(-1675236530);
					sqliteDataReader = sqliteCommand.ExecuteReader();
				}
				// Only the first row is read.
				if (sqliteDataReader.Read())
				{
					// Each column is read in its own try, so a missing or non-string column gets
					// the shared placeholder without losing the others.
					try
					{
						this.Title = sqliteDataReader.GetString(sqliteDataReader.GetOrdinal(StringTable.lo(-1675281235)));
					}
					catch
					{
						this.Title = StringTable.lo(-1675243792);
					}
					try
					{
						this.Subtitle = sqliteDataReader.GetString(sqliteDataReader.GetOrdinal(StringTable.lo(-1675281088)));
					}
					catch
					{
						this.Subtitle = StringTable.lo(-1675243792);
					}
					try
					{
						this.Description = sqliteDataReader.GetString(sqliteDataReader.GetOrdinal(StringTable.lo(-1675281069)));
					}
					catch
					{
						this.Description = StringTable.lo(-1675243792);
					}
					this.Found = true;
				}
				else
				{
					this.Title = StringTable.lo(-1675281279);
					this.Found = false;
				}
			}
			catch
			{
				// An error in the second query or the read gives a separate title and Found =
				// false.
				this.Title = StringTable.lo(-1675281050);
				this.Found = false;
			}
			try
			{
				// If the second query threw, this is the first reader, which is already closed.
				// Any close error is ignored.
				sqliteDataReader.Close();
			}
			catch
			{
			}
		}
	}

	public string Id;

	public string Category;

	public string Title;

	public string Subtitle;

	public string Description;

	/// <summary>
	/// True only when the byte constructor read a row. The other constructors leave it false.
	/// </summary>
	public bool Found;

	public string Code;

	public string Prefix;

	public bool IsPrimary;

	public bool IsSecure;

	public bool IsReadOnly;

	public string Kind;
}
