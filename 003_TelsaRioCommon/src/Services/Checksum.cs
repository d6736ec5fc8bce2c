/*
 * Extends strings with a hash: appends a fixed suffix, copies the characters' UTF-16 code units
 * into bytes, hashes them with SHA-256, and returns Base64.
 */
#region

using System;
using System.Security.Cryptography;

#endregion

namespace TelsaRio.Common.Services
   {
   public static class Checksum
      {
      public static string SimpleHashPassword(this string str)
         {
         str += "PASSWORD_SALT_PLACEHOLDER";
         char[] password = str.ToCharArray();
         byte[] bytes = new byte[password.Length * 2];
         Buffer.BlockCopy(password, 0, bytes, 0, bytes.Length);
         return Convert.ToBase64String(SHA256.Create().ComputeHash(bytes));
         }
      }
   }
