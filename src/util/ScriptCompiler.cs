/*
 * Compiles C# source at runtime with CodeDOM into an in-memory assembly, always referencing
 * System.dll and System.Xml.dll plus any assemblies passed in, and returns a new instance of the
 * named class made with its parameterless constructor.
 */
using System;
using lib;
using lib.info;
using System.Text;
using System.Reflection;
using System.CodeDom.Compiler;
using Microsoft.CSharp;

namespace lib.util
{
	public class ScriptCompiler{
		public ScriptCompiler(){}

		//just for debugging
		static void debugOut(object a_msg,params object[] a_param){
		}

		public static object createInstance(string a_class_name,string a_script,params string[] a_ref_assemblies){
			ICodeCompiler compiler = new Microsoft.CSharp.CSharpCodeProvider().CreateCompiler();
			CompilerParameters cp = new CompilerParameters(); 

			cp.ReferencedAssemblies.Add("System.dll");
			cp.ReferencedAssemblies.Add("System.Xml.dll");

			if(a_ref_assemblies!=null){
				foreach(string assembly in a_ref_assemblies){
					debugOut("add assembly "+assembly);
					cp.ReferencedAssemblies.Add(assembly);
				}			
			}

			cp.GenerateExecutable = false; 
			cp.GenerateInMemory = true;

			// The process-wide current directory is changed here and never restored, so the change
			// stays in effect for all threads afterwards.
			System.Environment.CurrentDirectory=AppInfo.CurrentDirectory;
			CompilerResults cr = compiler.CompileAssemblyFromSource(cp,a_script);
			if(cr.Errors.HasErrors){ 
				StringBuilder error = new StringBuilder(); 
				error.Append("Error Compiling Expression: "); 
				foreach(CompilerError err in cr.Errors) { 
					error.AppendFormat("\n{0}",err.ErrorText); 
				} 
				// On failure the source is written to ScriptCompilerError.cs, and all compiler
				// messages are joined into one exception.
				Library.writeTextFile("ScriptCompilerError.cs",a_script);
				throw new Exception(error.ToString()); 
			} 	
			object o = cr.CompiledAssembly.CreateInstance(a_class_name); 

			// CreateInstance returns null when the name, which must include its namespace, matches
			// no type.
			if(o==null) 
				throw new Exception("class "+a_class_name+" does not exists in compiled assembly");
			return o;
		}
	}
}
