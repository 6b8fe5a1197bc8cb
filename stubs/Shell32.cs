// Stand-in for the Windows Shell's automation objects (Shell32), which only Windows has. It holds
// only the members Utils calls, and keeps, for the life of the process, which files are pinned to
// the taskbar and which to the Start menu: each file offers the pin or the unpin verb of both by
// that state, and DoIt pins or unpins it.
using System;
using System.Collections.Generic;
using System.IO;

namespace AlraTia.Shell32
{
	public interface Shell
	{
		Folder NameSpace(object dir);
	}
	
	public class ShellClass : Shell
	{
		public Folder NameSpace(object dir)
		{
			return new Folder((string)dir);
		}
	}
	
	public class Folder
	{
		readonly string Dir;
		
		internal Folder(string Dir)
		{
			this.Dir = Dir;
		}
		
		public FolderItem ParseName(string Name)
		{
			return new FolderItem(Path.Combine(Dir, Name));
		}
	}
	
	public class FolderItem
	{
		static readonly HashSet<string> TaskBar = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		static readonly HashSet<string> StartMenu = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		readonly string FilePath;
		
		internal FolderItem(string FilePath)
		{
			this.FilePath = FilePath;
		}
		
		public FolderItemVerbs Verbs()
		{
			return new FolderItemVerbs(new[] {
				TaskBar.Contains(FilePath) ? new FolderItemVerb("Unpin from tas&kbar", () => TaskBar.Remove(FilePath))
				                           : new FolderItemVerb("Pin to tas&kbar", () => TaskBar.Add(FilePath)),
				StartMenu.Contains(FilePath) ? new FolderItemVerb("Unpin from Start Men&u", () => StartMenu.Remove(FilePath))
				                             : new FolderItemVerb("Pin to Start Men&u", () => StartMenu.Add(FilePath))
			});
		}
	}
	
	public class FolderItemVerbs
	{
		readonly FolderItemVerb[] List;
		
		internal FolderItemVerbs(FolderItemVerb[] List)
		{
			this.List = List;
		}
		
		public int Count
		{
			get { return List.Length; }
		}
		
		public FolderItemVerb Item(object index)
		{
			return List[(int)index];
		}
	}
	
	public class FolderItemVerb
	{
		readonly Func<bool> Action;
		
		internal FolderItemVerb(string Name, Func<bool> Action)
		{
			this.Name = Name;
			this.Action = Action;
		}
		
		public string Name { get; private set; }
		
		public void DoIt()
		{
			Action();
		}
	}
}
