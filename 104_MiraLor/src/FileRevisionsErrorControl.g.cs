#pragma warning disable 1591

namespace MiraLor {
    
    
    /// <summary>
    /// FileRevisionsErrorControl
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.0.0")]
    public partial class FileRevisionsErrorControl : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector {
        
        
        #line 4 "..\..\..\..\..\..\commonDotNet\Controls\Dialogs\Views\FileRevisionsErrorControl.xaml"
        internal global::MiraLor.FileRevisionsErrorControl outerControl;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Uri resourceLocater = new global::System.Uri("/commonDotNet;V11.90.18542.0;component/controls/dialogs/views/filerevisionserr" +
                    "orcontrol.xaml", global::System.UriKind.Relative);
            
            #line 1 "..\..\..\..\..\..\commonDotNet\Controls\Dialogs\Views\FileRevisionsErrorControl.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "10.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.outerControl = ((MiraLor.FileRevisionsErrorControl)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
