/*
 * Models one selectable item in a tree of installable features and keeps its checked, licensed and
 * size values in step for a data-bound view. A parent's checked state, licensing and sizes are
 * computed from its children, and each parent listens to its children's PropertyChanged and raises
 * the matching names itself, so a change at a leaf travels up the tree. Dependencies are tracked
 * by reference counting: checking a feature adds a reference to each dependency, which then reads
 * as checked and disabled until its count drops back to zero. Dependencies are given at
 * construction, and changing the children of a feature that has any throws.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Cyvator.QUARC.UX
{
	public class Feature : INotifyPropertyChanged
	{
		#region In-Base Functionality

		// Unique identifier within QuarcUX
		private string identifier;
		// Short title, e.g. Simulink 2012b
		private string name;
		// Long description
		private string description;
		// Total size of installed files
		ulong installed_size;
		// Children features, e.g. Simulink 2012b -> VxWorks, QNX
		private ObservableCollection<Feature> children;
		// Dependent features for this feature, must not have additional children if not empty (leaf node only)
		private Collection<Feature> dependencies;
		// Is this feature checked for installation
		private bool is_checked;
		// Number of active references to this feature as dependency; used to keep track
		// when to install and uninstall a feature even if the user did not check the
		// feature itself for installation
		int references;
		// Is the feature expanded in view or not
		private bool is_expanded;

		// The following properties are used to reflect the state of each feature
		// to the bootstrapper 
		private bool is_visible;
		private bool is_licensed;

		public event PropertyChangedEventHandler PropertyChanged;

		private void NotifyPropertyChanged(string propertyName)
		{
			if(this.PropertyChanged != null)
			{
				this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public ObservableCollection<Feature> Children 
		{
			get { return this.children; } 
			private set
			{
				this.children = value; 
				// Only newly added children are subscribed, in children_CollectionChanged. The
				// constructor calls this setter once, so the handler is attached once.
				this.children.CollectionChanged += this.children_CollectionChanged;
				this.NotifyPropertyChanged("Children");
			}
		}

		void children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// This runs on every collection change, not only additions. Any edit to the children
			// of a feature with dependencies throws, which keeps dependencies on leaves only.
			if(this.dependencies != null && this.dependencies.Count > 0)
			{
				throw(new Exception("Only features that are leaf nodes can have dependencies!"));
			}

			if(e.NewItems == null)
			{
				return;
			}
		
			foreach(Feature feature in e.NewItems)
			{
				// Get notified by children when they change state
				feature.PropertyChanged += this.child_PropertyChanged;
			}
		}
		
		void child_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Each of these names feeds a parent's computed values, so it is raised again under
			// this feature's own names. A grandparent then hears it through the same handler.
			if(e.PropertyName == "IsChecked")
			{
				this.NotifyPropertyChanged("IsChecked");
				this.NotifyPropertyChanged("SelectedSize");
				this.NotifyPropertyChanged("SelectedSizeWithDependencies");
			}
			else if(e.PropertyName == "IsLicensed")
			{
				this.NotifyPropertyChanged("IsLicensed");
				this.NotifyPropertyChanged("IsEnabled");
			}
			else if(e.PropertyName == "InstalledSize")
			{
				this.NotifyPropertyChanged("InstalledSize");
				this.NotifyPropertyChanged("InstalledSizeWithDependencies");
				this.NotifyPropertyChanged("SelectedSize");
				this.NotifyPropertyChanged("SelectedSizeWithDependencies");
			}
			else if(e.PropertyName == "SelectedSize")
			{
				this.NotifyPropertyChanged("SelectedSize");
				this.NotifyPropertyChanged("SelectedSizeWithDependencies");
			}
		}

		public Collection<Feature> Dependencies 
		{ 
			get { return this.dependencies; }
		}

		public string Identifier 
		{ 
			get { return this.identifier; }
		}

		public string Name 
		{ 
			get { return this.name; }
			set
			{
				if(value != this.name)
				{
					this.name = value;
					this.NotifyPropertyChanged("Name");
				}
			}
		}
		public string Description 
		{ 
			get { return this.description; }
			set
			{
				if(value != this.description)
				{
					this.description = value;
					this.NotifyPropertyChanged("Description");
				}
			}
		}

		public ulong InstalledSize
		{
			get
			{
				ulong ret;
				// A parent ignores its own installed_size and sums its children. For example,
				// leaves of 100 and 250 give 350.
				if(this.children.Count > 0)
				{
					ret = 0;
					foreach(Feature feature in this.children)
					{
						ret += feature.InstalledSize;
					}
				}
				else
				{
					ret = this.installed_size;
				}
				return ret;
			}
			set
			{
				if(value != this.installed_size)
				{
					this.installed_size = value;
					this.NotifyPropertyChanged("InstalledSize");
				}
				// This is raised even when the value is unchanged.
				this.NotifyPropertyChanged("InstalledSizeWithDependencies");
			}
		}

		/// <summary>
		/// Walks dependencies first, then either adds this leaf or recurses into its children. The
		/// Contains check makes a dependency shared by two features count once. For example, if A
		/// and B both depend on C, C's size is added once.
		/// </summary>
		void add_installed_features(ref List<Feature> installed_features)
		{
			foreach(Feature feature in this.dependencies)
			{
				feature.add_installed_features(ref installed_features);
			}
			if(this.Children.Count == 0)
			{
				if(!installed_features.Contains(this))
					installed_features.Add(this);
			}
			else
			{
				foreach(Feature child in this.Children)
				{
					child.add_installed_features(ref installed_features);
				}
			}
		}

		public ulong InstalledSizeWithDependencies
		{
			get
			{
				ulong ret = 0;
				// Collect all features involved
				List<Feature> installed_features = new List<Feature>();
				this.add_installed_features(ref installed_features);
				// Accumulate installed footprint
				foreach(Feature feature in installed_features)
				{
					// Every collected entry is a leaf, so InstalledSize here is that leaf's own
					// installed_size.
					ret += feature.InstalledSize;
				}
				return ret;
			}
		}

		public ulong SelectedSize
		{
			get
			{
				ulong ret = 0;
				// Both true and null pass. A partly checked parent still counts the sizes of its
				// checked children, and an unchecked feature gives 0.
				if(this.IsChecked != false)
				{
					if(this.children.Count > 0)
					{
						foreach(Feature feature in this.children)
						{
							ret += feature.SelectedSize;
						}
					}
					else
					{
						ret = this.installed_size;
					}
				}
				return ret;
			}
		}

		void add_selected_features(ref List<Feature> selected_features)
		{
			// Only checked or partly checked branches are walked. A checked feature's dependencies
			// have references, so they read as true and pass this test too.
			if(IsChecked != false)
			{
				foreach(Feature feature in this.dependencies)
				{
					feature.add_selected_features(ref selected_features);
				}

				if(this.Children.Count == 0)
				{
					// Only fully checked leaves are collected. Inside a partly checked parent,
					// unchecked children recurse and add nothing.
					if((IsChecked ?? false) && !selected_features.Contains(this))
						selected_features.Add(this);
				}
				else
				{
					foreach(Feature child in this.Children)
					{
						child.add_selected_features(ref selected_features);
					}
				}
			}
		}
		
		public ulong SelectedSizeWithDependencies
		{
			get 
			{
				ulong ret = 0;
				// Collect all features involved
				List<Feature> selected_features = new List<Feature>();
				this.add_selected_features(ref selected_features);
				// Accumulate selected footprint
				foreach(Feature feature in selected_features)
				{
					ret += feature.SelectedSize;
				}
				return ret; 
			}
		}

		/// <summary>
		/// The recursion holds every dependency down the chain, not just direct ones. Parents learn
		/// of the change through the IsChecked notification raised here.
		/// </summary>
		private void AddReference()
		{
			references++;
			foreach(Feature dependency in this.dependencies)
			{
				dependency.AddReference();
			}

			this.NotifyPropertyChanged("IsChecked");
			this.NotifyPropertyChanged("IsEnabled");
			this.NotifyPropertyChanged("SelectedSize");
			this.NotifyPropertyChanged("SelectedSizeWithDependencies");
		}

		private void RemoveReference()
		{
			// The count is clamped at zero, but the call still recurses into the dependencies when
			// the count was already zero.
			if(references > 0)
			{
				references--;
			}

			foreach(Feature dependency in this.dependencies)
			{
				dependency.RemoveReference();
			}
			
			this.NotifyPropertyChanged("IsChecked");
			this.NotifyPropertyChanged("IsEnabled");
			this.NotifyPropertyChanged("SelectedSize");
			this.NotifyPropertyChanged("SelectedSizeWithDependencies");
		}


		public bool? IsChecked
		{
			get
			{
				bool? ret;
				// References take priority over the feature's own flag. A feature another checked
				// feature needs reads as true even if is_checked is false.
				if(references > 0)
				{
					ret = true;
				}
				else if(children.Count > 0)
				{

					// Starts from the first child and drops to null at the first child that
					// differs. For example, children true and false give null, and all false gives
					// false.
					ret = children[0].IsChecked;
					foreach(Feature feature in children)
					{
						if(ret != feature.IsChecked)
						{
							ret = null;
							break;
						}
					}
				}
				else
				{
					ret = is_checked;
				}
				return ret;
			}
			set
			{
				// Null is ignored, so a tri-state checkbox can't set the partial state directly.
				if(value != null)
				{
					if(value != IsChecked)
					{
						if(children.Count > 0)
						{
							foreach(Feature feature in children)
							{
								// Unlicensed children keep their state, so checking a parent can
								// leave it partly checked.
								if(feature.IsLicensed)
								{
									feature.IsChecked = value;
								}
							}
						}

						is_checked = value ?? false;

						// A referenced feature already passed a reference to its dependencies in
						// AddReference, so its own toggle leaves their counts alone.
						if(references == 0)
						{
							foreach(Feature dependency in dependencies)
							{
								if(value ?? false)
									dependency.AddReference();
								else
									dependency.RemoveReference();
							}
						}

						this.NotifyPropertyChanged("IsChecked");
						this.NotifyPropertyChanged("SelectedSize");
						this.NotifyPropertyChanged("SelectedSizeWithDependencies");
					}
				}
			}
		}

		// The package state of this feature as reported by the bootstrapper
		public	PackageState	State		{ get; set; }

		// Is the feature expanded in view or not
		public bool IsExpanded 
		{
			get { return this.is_expanded; }
			set
			{
				if(value != this.is_expanded)
				{
					this.is_expanded = value;
					this.NotifyPropertyChanged("IsExpanded");
				}
			}
		}

		#endregion

		#region OOTB Methods

		public bool IsLicensed 
		{ 
			get 
			{
				bool ret;
				// A parent counts as licensed if any child is licensed. The setter changes only
				// is_licensed, which a parent's getter does not read.
				if(this.children.Count > 0)
				{
					ret = false;
					foreach(Feature feature in this.children)
					{
						if(feature.IsLicensed)
						{
							ret = true;
							break;
						}
					}
				}
				else
				{
					ret = this.is_licensed;
				}
				return ret;
			}
			set 
			{ 
				if(value != this.is_licensed)
				{
					this.is_licensed = value;
					this.NotifyPropertyChanged("IsLicensed");
					this.NotifyPropertyChanged("IsEnabled");
				}
			}
		}

		public bool IsEnabled { 
			get 
			{ 
				// A parent counts as licensed while any child is. A referenced feature is
				// disabled so the user can't uncheck something another feature needs.
				return this.IsLicensed && this.references == 0;
			}
		}
		
		public bool IsVisible 
		{ 
			get { return this.is_visible; }
			set
			{
				if(value != this.is_visible)
				{
					this.is_visible = value;
					this.NotifyPropertyChanged("IsVisible");
				}
			}
		}
		#endregion

		/// <summary>
		/// New features start licensed, unchecked, with size 0 and an unknown package state.
		/// </summary>
		public Feature(string identifier, string name = "", string description = "", bool is_expanded = false, bool is_visible = true, params Feature[] dependencies)
		{
			this.identifier = identifier;
			this.name = name;
			this.description = description;

			this.is_checked = false;
			this.is_expanded = is_expanded;
			this.is_licensed = true;
			this.installed_size = 0;
			this.references = 0;
			this.State = PackageState.Unknown;

			this.is_visible = is_visible;

			// The params array becomes the dependency list. Dependencies are assigned before
			// Children because the Children setter attaches the change handler, and that handler
			// reads dependencies.
			this.dependencies = new Collection<Feature>(dependencies);

			this.Children = new ObservableCollection<Feature>();
		}

		/// <summary>
		/// Short form for a feature with no name or description, collapsed and visible.
		/// </summary>
		public Feature(string identifier, params Feature[] dependencies) : this(identifier, "", "", false, true, dependencies) {}
	}
}
