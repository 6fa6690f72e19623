/*
 * Shows the sidebar navigation as a DevExpress tree built from menu records that load after the
 * first render. Loading happens in OnAfterRenderAsync, which runs again when the list is empty or
 * the session's private-user flag no longer matches the cached one. An empty result sends the user
 * to the home route unless they are already there. BuildItem turns the records into nested nodes.
 * When a filter is typed, the tree expands fully. When the filter is cleared, the tree collapses
 * and reopens the path to the last clicked leaf. Expanding a node collapses its siblings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DevExpress.Blazor;
using WebCommon.Services;
using WebCommon.Services.Components;
using Business;
using Data.VO.Online;

namespace WebCommon.Components.Layout
{
	/// <summary>
	/// TreeView-based Navigation Menu
	/// </summary>
	[NavMenu.InteractiveServerWithoutPrerendering]
	public class NavMenu : ComponentBase
	{
		#region DI

		[Inject] WebCommon.Services.Components.CommonUIComponentsService CommonUIComponentsService { get; set; }

		[Inject]
		private SessionService SessionService { get; set; }

		[Inject]
		private NavigationManager NavigationManager { get; set; }

		#endregion

		#region Shared Components

		/// <summary>
		/// Returns null when the injected service is null, so the catch block in OnAfterRenderAsync
		/// relies on the service being present.
		/// </summary>
		public WebControls.Controls.WebDxMessageBox MessageBox
		{
			get { return CommonUIComponentsService?.MessageBox; }
		}
		#endregion

		#region Variables

		/// <summary>
		/// LoadNavMenu is called on a thread-pool thread.
		/// </summary>
		FDM.Online.WebMenuFDM FDM = new FDM.Online.WebMenuFDM();

		private DevExpress.Blazor.DxTreeView TreeView { get; set; }
		private string FilterString { get; set; }
		private bool IsFiltering => !string.IsNullOrEmpty(FilterString);

		/// <summary>
		/// Holds the last filter value handled after render, so expanding or collapsing runs once
		/// per change rather than on every render.
		/// </summary>
		private string _previousFilterString;
		/// <summary>
		/// Set only by a click on a leaf node, and cleared once the tree has been expanded back to
		/// it.
		/// </summary>
		private ITreeViewNodeInfo _lastClickedNode;

		private IList<WebMenuVO> MenuList { get; set; }

		/// <summary>
		/// Starts as true and is compared with the session on every render after it. A mismatch
		/// forces the menu to reload.
		/// </summary>
		private bool IsPrivateUser = true;

		#endregion

		#region Render

		/// <summary>
		/// Render the sidebar with the menu tree
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "id", "sidebar");
			builder.AddAttribute(2, "b-7qgy9mn1fq");

			// The tree is created only after a non-empty list arrives. Until then TreeView stays
			// null, which is why later calls on it use ?.
			if (MenuList != null && MenuList.Count > 0)
			{
				builder.OpenComponent<DxTreeView>(3);
				builder.AddAttribute(4, "AllowSelectNodes", true);
				builder.AddAttribute(5, "CssClass", "menu");
				builder.AddAttribute(6, "FilterMinLength", 2);
				builder.AddAttribute(7, "ShowFilterPanel", true);
				builder.AddAttribute(8, "NodeExpandCollapseAction", TreeViewNodeExpandCollapseAction.HeaderClick);
				builder.AddAttribute(9, "AfterExpand", new Action<TreeViewNodeEventArgs>(DxTreeView_AfterExpand));
				builder.AddAttribute(10, "NodeClick", EventCallback.Factory.Create<TreeViewNodeClickEventArgs>(this, DxTreeView_NodeClick));
				builder.AddAttribute(11, "AnimationType", LayoutAnimationType.Slide);
				builder.AddAttribute(12, "FilterString", FilterString);
				// Writes the tree's filter text back to this component. The render that follows
				// lets OnAfterRenderAsync detect the change.
				builder.AddAttribute(13, "FilterStringChanged", EventCallback.Factory.Create<string>(this, value => FilterString = value));
				builder.AddAttribute(14, "Nodes", (RenderFragment)(nodeBuilder =>
				{
					// Root nodes are records with a null Parent. BuildItem builds each root's
					// subtree recursively.
					IList<WebMenuVO> rootItems = MenuList?.Where(x => x.Parent == null).ToList();
					foreach (var rootItem in rootItems)
					{
						nodeBuilder.AddContent(15, BuildItem(rootItem));
					}
				}));
				builder.AddComponentReferenceCapture(16, value => TreeView = (DxTreeView)value);
				builder.CloseComponent();
			}

			builder.CloseElement();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Load menu data after render, redirect to home page if no menu is available
		/// </summary>
		protected override async Task OnAfterRenderAsync(bool firstRender)
		{
			// Example: a list is loaded while IsPrivateUser is true, then the session reports
			// false. The flags differ, so the menu reloads.
			if (MenuList == null || MenuList?.Count <= 0 || SessionService.IsPrivateUser != IsPrivateUser)
			{
				try
				{
					IsPrivateUser = SessionService.IsPrivateUser;
					// Records whether the old list had items, so a render is requested only if
					// something visible can change.
					bool hadItems = MenuList != null && MenuList.Count > 0;

					// Task.Run keeps the synchronous load off the render call.
					MenuList = await Task.Run(() => { return FDM.LoadNavMenu(); });

					// Redirect to Home if user is not logged in
					var uri = new Uri(NavigationManager.Uri);
					string relativePath = uri.LocalPath;

					// If parameter IsPrivateUser is changed navigate back to home page, for unauthotized users not to tampered/manipulated url with reflection
					if (MenuList == null || MenuList.Count == 0)
					{
						// If user in on other page than Index redirect back to it
						if (!relativePath.Equals(WebControls.Base.RouteManager.GetRoute(WebMenuVO.PageRoutes.Home), StringComparison.OrdinalIgnoreCase) &&
							!relativePath.Equals(WebControls.Base.RouteManager.GetRoute(WebMenuVO.PageRoutes.Home), StringComparison.OrdinalIgnoreCase))
						{
							NavigationManager.NavigateTo(WebControls.Base.RouteManager.GetRoute(WebMenuVO.PageRoutes.Home));
							// Returning here skips both the re-render and the filter handling for
							// this pass.
							return;
						}
					}

					// Needed because the list arrives after render; the new render enters this
					// method again, and the guard above then skips the reload. An empty list
					// replacing an empty one changes nothing on screen, so no render is requested.
					if (hadItems || (MenuList != null && MenuList.Count > 0))
						StateHasChanged();
				}
				catch (Exception ex)
				{
					// IsPrivateUser is already updated at this point. After a failed load, the
					// reload runs again only while MenuList is null or empty.
					MessageBox.ShowException(ex);
				}
			}

			// Handle filtering
			if (FilterString != _previousFilterString)
			{
				_previousFilterString = FilterString;

				if (IsFiltering)
				{
					await Task.Delay(50);
					TreeView?.ExpandAll();
				}
				else
				{
					// Collapses the whole tree, then reopens the branch that leads to the leaf
					// clicked last. This happens only once per click.
					TreeView?.CollapseAll();
					if (_lastClickedNode != null)
					{
						TreeView?.ExpandToNode(n => n == _lastClickedNode);
						_lastClickedNode = null;
					}
				}
			}
		}

		/// <summary>
		/// Build tree item recursive
		/// </summary>
		private RenderFragment BuildItem(WebMenuVO menuItem) => builder =>
		{
			// Children are found by scanning the whole MenuList for records whose Parent.Id
			// matches. This scan repeats for every node built.
			IList<WebMenuVO> Children = MenuList.Where(x => x.Parent != null && x.Parent.Id == menuItem.Id).ToList();
			string route = string.Empty;

			// The route comes from the page route when there is one; card items use GetRouteNew.
			// Otherwise the external link is used. If a route lookup throws, the node still
			// renders with an empty URL.
			if (menuItem.PageRoute != null)
			{
				try
				{
					if (menuItem.IsCard)
					{
						route = WebControls.Base.RouteManager.GetRouteNew(menuItem.PageRoute.Value, menuItem.PageMode);
					}
					else
					{
						route = WebControls.Base.RouteManager.GetRoute(menuItem.PageRoute.Value, menuItem.PageMode);
					}
				}
				catch (Exception ex)
				{
					route = string.Empty;
				}
			}
			else if (!string.IsNullOrEmpty(menuItem.ExternalLink))
			{
				route = menuItem.ExternalLink;
			}
			else
			{
				if (Children.Count == 0)
				{
					return;// if external link, report, page and no children exit, return

				}
			}


			// no children
			if (Children.Count == 0)
			{
				// Leaves that have an external link also get a Target attribute, which page leaves
				// do not.
				if (!string.IsNullOrEmpty(menuItem.ExternalLink))
				{
					builder.OpenComponent<DxTreeViewNode>(0);
					builder.AddAttribute(1, "Text", menuItem.Name);
					builder.AddAttribute(2, "CssClass", "menu-item");
					builder.AddAttribute(3, "IconCssClass", menuItem.IconCssClass);
					builder.AddAttribute(4, "NavigateUrl", route);
					builder.AddAttribute(5, "Target", "target");
					builder.CloseComponent();
				}
				else
				{
					builder.OpenComponent<DxTreeViewNode>(0);
					builder.AddAttribute(1, "Text", menuItem.Name);
					builder.AddAttribute(2, "CssClass", "menu-item");
					builder.AddAttribute(3, "IconCssClass", menuItem.IconCssClass);
					builder.AddAttribute(4, "NavigateUrl", route);
					builder.CloseComponent();
				}
			}
			else
			{
				// Parent nodes keep their own NavigateUrl, which may be empty. Their Nodes
				// fragment calls BuildItem for each child.
				builder.OpenComponent<DxTreeViewNode>(0);
				builder.AddAttribute(1, "Text", menuItem.Name);
				builder.AddAttribute(2, "CssClass", "menu-item");
				builder.AddAttribute(3, "IconCssClass", menuItem.IconCssClass);
				builder.AddAttribute(4, "NavigateUrl", route);
				builder.AddAttribute(5, "Nodes", (RenderFragment)(nodeBuilder =>
				{
					foreach (var child in Children)
					{
						nodeBuilder.AddContent(0, BuildItem(child));
					}
				}));
				builder.CloseComponent();
			}
		};

		/// <summary>
		/// TreeView node expand event
		/// </summary>
		private void DxTreeView_AfterExpand(TreeViewNodeEventArgs e)
		{
			// skip if filtering
			if (IsFiltering) return;

			// If node is root
			if (e.NodeInfo.Parent is null)
			{
				// Expand only root nodes
				var rootNodes = TreeView.GetNodesInfo(n => n.Parent is null).ToList();
				// Expanding a root node collapses every other root node. The else branch does the
				// same for siblings under a shared parent. Neither branch runs while a filter is
				// active.
				foreach (var sibling in rootNodes)
				{
					if (sibling != e.NodeInfo)
						TreeView.SetNodeExpanded(n => n == sibling, false);
				}
			}
			else
			{
				var siblingNodes = e.NodeInfo.Parent.Children.ToList();

				foreach (var sibling in siblingNodes)
				{
					if (sibling != e.NodeInfo)
						TreeView.SetNodeExpanded(n => n == sibling, false);
				}
			}
		}

		/// <summary>
		/// Only leaf clicks count here. Clearing the filter triggers a render, after which
		/// OnAfterRenderAsync collapses the tree and reopens it to this node.
		/// </summary>
		private void DxTreeView_NodeClick(TreeViewNodeClickEventArgs e)
		{
			if (!e.NodeInfo.Children.Any())
			{
				_lastClickedNode = e.NodeInfo;
				FilterString = null;
			}
		}

		#endregion

		/// <summary>
		/// Interactive server render mode without prerendering
		/// </summary>
		private sealed class InteractiveServerWithoutPrerenderingAttribute : RenderModeAttribute
		{
			/// <summary>
			/// Passing false turns off prerendering, so the component is rendered only in the
			/// interactive server circuit.
			/// </summary>
			public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
		}
	}
}
