#region Using Derectives

using System.Reflection;
using System.Runtime.CompilerServices;

#endregion

//
// General Information about an assembly is controlled through the following
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
//
[assembly: AssemblyTitle(@"Trainer")]
[assembly: AssemblyDescription("Lets you run tasks for Positional trainers")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Northwind Games")]
[assembly: AssemblyProduct(@"Manortal, Supermanortal")]
[assembly: AssemblyCopyright(@"Copyright (C) 2002-2007 Northwind Games")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

[assembly: AssemblyVersion(@"1.0.*")]

//
// In order to sign your assembly you must specify a key to use. Refer to the
// Microsoft .NET Framework documentation for more information on assembly signing.
//
// Use the attributes below to control which key is used for signing.
//
// Notes:
//   (*) If no key is specified, the assembly is not signed.
//   (*) KeyName refers to a key that has been installed in the Crypto Service
//       Provider (CSP) on your machine. KeyFile refers to a file which contains
//       a key.
//   (*) If the KeyFile and the KeyName values are both specified, the
//       following processing occurs:
//       (1) If the KeyName can be found in the CSP, that key is used.
//       (2) If the KeyName does not exist and the KeyFile does exist, the key
//           in the KeyFile is installed into the CSP and used.
//   (*) Delay Signing is an advanced option - see the Microsoft .NET Framework
//       documentation for more information on this.
//
[assembly: AssemblyDelaySign(false)]
[assembly: AssemblyKeyFile(@"")]
[assembly: AssemblyKeyName(@"")]
