/*
 * Checks small shared helpers: XML serialization of SecurePassword, salting and hashing of
 * passwords, splitting two sets, and escaping braces for string.Format.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Lorleno.Common.Configuration;
using Lorleno.Common.Helpers;
using Xunit;

namespace Lorleno.Tests.Common
{
	[Collection("stub data")]
	public class CommonTests
	{
		public class Holder
		{
			public SecurePassword Token { get; set; } = new SecurePassword();
		}

		[Fact]
		public void SecurePasswordSurvivesXmlWithoutPlainText()
		{
			var holder = new Holder();
			holder.Token.SetValue("s3cret-token");
			var serializer = new XmlSerializer(typeof(Holder));
			var writer = new StringWriter();
			serializer.Serialize(writer, holder);

			// The serialized XML must not contain the plain token, yet deserializing it must give
			// the value back. An unset SecurePassword reads as null.
			Assert.DoesNotContain("s3cret-token", writer.ToString());
			var read = (Holder)serializer.Deserialize(new StringReader(writer.ToString()));
			Assert.Equal("s3cret-token", read.Token.GetValue());
			Assert.Null(new SecurePassword().GetValue());
		}

		[Fact]
		public void PasswordHashDependsOnPasswordAndSalt()
		{
			var salt = AuthHelper.CreateSalt(32);
			Assert.Equal(32, salt.Length);
			// Two salts of the same length are expected to differ.
			Assert.NotEqual(salt, AuthHelper.CreateSalt(32));

			var guid = AuthHelper.GetPasswordGuid("password");
			Assert.Equal(guid, AuthHelper.GetPasswordGuid("password"));
			// The hash is the same for the same inputs and changes when either the salt or the
			// password changes.
			Assert.Equal(AuthHelper.GetPasswordHash(guid, salt), AuthHelper.GetPasswordHash(guid, salt));
			Assert.NotEqual(AuthHelper.GetPasswordHash(guid, salt), AuthHelper.GetPasswordHash(guid, salt + "x"));
			Assert.NotEqual(AuthHelper.GetPasswordHash(guid, salt), AuthHelper.GetPasswordHash(AuthHelper.GetPasswordGuid("other"), salt));
		}

		[Fact]
		public void SplitSetsLeavesWhatTheOtherLacks()
		{
			var added = new HashSet<string> { "BTSSvc$A", "BTSSvc$B" };
			var removed = new HashSet<string> { "BTSSvc$B", "BTSSvc$C" };

			// Removes the shared item B from both sets, leaving each set with only what the other
			// lacks.
			HashSetHelper.SplitSets(added, removed);

			Assert.Equal(new[] { "BTSSvc$A" }, added);
			Assert.Equal(new[] { "BTSSvc$C" }, removed);
		}

		[Fact]
		public void EscapedTextPassesThroughFormat()
		{
			// Without escaping, Format would throw on {b}. After EscapeFormatting the text comes
			// out unchanged.
			Assert.Equal("a {b}", string.Format("a {b}".EscapeFormatting()));
		}
	}
}
