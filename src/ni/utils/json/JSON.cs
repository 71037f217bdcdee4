/*
 * Parses JSON with one cursor, myPos, that moves forward through the text. readValue looks at the
 * next character and hands off to readObject, readArray, readString, readWord or readNumber;
 * objects and arrays call readValue again for each member. Each syntax error is thrown as a
 * FormatException from error, which adds a line and an offset, and Parse catches it in one place,
 * so callers get either a full tree or null.
 */
using System;
using System.Globalization;
using System.Text;

namespace ni.utils.json
{
	/// <summary>
	/// Reads JSON text into nodes. Whole numbers become JSONLong; numbers with a fraction or an
	/// exponent, and whole numbers too big for a long, become JSONNumber.
	/// </summary>
	public static class JSON
	{
		/// <summary>
		/// The root node, or null when the text is empty or not valid JSON (the error is logged).
		/// </summary>
		public static JSONNode Parse(string text)
		{
			// Empty input returns null without a warning, unlike malformed text.
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}

			Reader reader = new Reader(text);
			try
			{
				reader.skipSpace();
				JSONNode root = reader.readValue();
				reader.skipSpace();
				// Trailing whitespace is allowed, but anything else after the value, such as "{}
				// x", is rejected.
				if (!reader.atEnd())
				{
					throw reader.error("text after the end of the value");
				}
				return root;
			}
			catch (FormatException e)
			{
				UnityEngine.Debug.LogWarning("JSON.Parse: " + e.Message);
				return null;
			}
		}

		private class Reader
		{
			private readonly string myText;
			private int myPos;

			public Reader(string text)
			{
				myText = text;
				// A byte order mark at the start is not part of the JSON.
				myPos = text.Length > 0 && text[0] == '\uFEFF' ? 1 : 0;
			}

			public bool atEnd()
			{
				return myPos >= myText.Length;
			}

			public FormatException error(string message)
			{
				// The line is one plus the number of newlines before myPos. For "{\n x" failing at
				// x, myPos is 3 and the line is 2. The offset counts characters from the start of
				// the text, including a byte order mark.
				int line = 1;
				for (int i = 0; i < myPos && i < myText.Length; i++)
				{
					if (myText[i] == '\n')
					{
						line++;
					}
				}
				return new FormatException(message + " at line " + line + ", offset " + myPos);
			}

			public void skipSpace()
			{
				while (myPos < myText.Length)
				{
					char c = myText[myPos];
					// Only these four characters count as space; any other character goes on to
					// readValue, which may reject it.
					if (c != ' ' && c != '\t' && c != '\n' && c != '\r')
					{
						return;
					}
					myPos++;
				}
			}

			public JSONNode readValue()
			{
				if (atEnd())
				{
					throw error("unexpected end of text");
				}

				char c = myText[myPos];
				switch (c)
				{
					case '{':
						return readObject();
					case '[':
						return readArray();
					case '"':
						return new JSONString(readString());
					case 't':
						readWord("true");
						return new JSONBool(true);
					case 'f':
						readWord("false");
						return new JSONBool(false);
					case 'n':
						readWord("null");
						return new JSONNull();
					default:
						if (c == '-' || (c >= '0' && c <= '9'))
						{
							return readNumber();
						}
						throw error("unexpected character '" + c + "'");
				}
			}

			private JSONObject readObject()
			{
				JSONObject result = new JSONObject();
				// Skips the '{' that readValue has already seen.
				myPos++;
				skipSpace();
				if (peek() == '}')
				{
					myPos++;
					return result;
				}

				while (true)
				{
					skipSpace();
					// After a comma the loop needs a quoted name, so a trailing comma such as
					// {"a":1,} is rejected.
					if (peek() != '"')
					{
						throw error("a member name in quotes expected");
					}
					string key = readString();
					skipSpace();
					expect(':');
					skipSpace();
					result.Add(key, readValue());
					skipSpace();
					if (peek() == ',')
					{
						myPos++;
						continue;
					}
					expect('}');
					return result;
				}
			}

			private JSONArray readArray()
			{
				JSONArray result = new JSONArray();
				myPos++;
				skipSpace();
				if (peek() == ']')
				{
					myPos++;
					return result;
				}

				while (true)
				{
					skipSpace();
					// A trailing comma in an array reaches readValue at ']' and fails as an
					// unexpected character.
					result.Add(readValue());
					skipSpace();
					if (peek() == ',')
					{
						myPos++;
						continue;
					}
					expect(']');
					return result;
				}
			}

			private string readString()
			{
				// Skips the opening quote; on return, myPos is just past the closing quote.
				myPos++;
				StringBuilder builder = new StringBuilder();
				while (true)
				{
					if (atEnd())
					{
						throw error("unterminated string");
					}

					char c = myText[myPos++];
					if (c == '"')
					{
						return builder.ToString();
					}
					if (c != '\\')
					{
						// Raw control characters such as a literal newline are kept as they are.
						builder.Append(c);
						continue;
					}

					if (atEnd())
					{
						throw error("unterminated string");
					}
					char escaped = myText[myPos++];
					switch (escaped)
					{
						case '"': builder.Append('"'); break;
						case '\\': builder.Append('\\'); break;
						case '/': builder.Append('/'); break;
						case 'b': builder.Append('\b'); break;
						case 'f': builder.Append('\f'); break;
						case 'n': builder.Append('\n'); break;
						case 'r': builder.Append('\r'); break;
						case 't': builder.Append('\t'); break;
						case 'u':
							int code;
							if (myPos + 4 > myText.Length ||
								!int.TryParse(myText.Substring(myPos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
							{
								throw error("bad \\u escape");
							}
							builder.Append((char) code);
							myPos += 4;
							break;
						default:
							throw error("bad escape '\\" + escaped + "'");
					}
				}
			}

			private JSONNode readNumber()
			{
				int start = myPos;
				bool isWhole = true;
				if (peek() == '-')
				{
					myPos++;
				}
				// At least one digit must follow, so "-" on its own or "1." throws; leading zeros
				// such as "007" are accepted.
				readDigits();
				if (peek() == '.')
				{
					isWhole = false;
					myPos++;
					readDigits();
				}
				if (peek() == 'e' || peek() == 'E')
				{
					isWhole = false;
					myPos++;
					if (peek() == '+' || peek() == '-')
					{
						myPos++;
					}
					readDigits();
				}

				string token = myText.Substring(start, myPos - start);
				long whole;
				// "12" becomes JSONLong 12, while "1e2" and "12.0" skip this branch and become
				// JSONNumber 100 and 12.
				if (isWhole && long.TryParse(token, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out whole))
				{
					return new JSONLong(whole);
				}
				// The raw token goes along with the parsed double.
				return new JSONNumber(double.Parse(token, NumberStyles.Float, CultureInfo.InvariantCulture), token);
			}

			private void readDigits()
			{
				int start = myPos;
				while (myPos < myText.Length && myText[myPos] >= '0' && myText[myPos] <= '9')
				{
					myPos++;
				}
				if (myPos == start)
				{
					throw error("digit expected");
				}
			}

			private void readWord(string word)
			{
				// Near the end of the text a shorter remainder such as "nu" compares unequal, so
				// it throws instead of reading past the end.
				if (string.CompareOrdinal(myText, myPos, word, 0, word.Length) != 0)
				{
					throw error(word + " expected");
				}
				myPos += word.Length;
			}

			private char peek()
			{
				// Returns '\0' at the end, so checks against it fail and raise a parse error
				// instead of an index error.
				return atEnd() ? '\0' : myText[myPos];
			}

			private void expect(char c)
			{
				if (peek() != c)
				{
					throw error("'" + c + "' expected");
				}
				myPos++;
			}
		}
	}
}
