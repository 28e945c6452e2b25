using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;

namespace Gem2Go.views
{
	public class fotoView : ViewContainer
	{
        /// <summary>
        /// Used only to request "fotoinfo" for the current photo in LoadDetailData.
        /// </summary>
        private Gem2GoHttpConnection instanceHttpConnection;

		private FontAwesomeIconTextLabel lblArrowLeft;
		private FontAwesomeIconTextLabel lblArrowRight;
		/// <summary>
		/// Holds the zoom containers: the newest is inserted at index 0 and older ones are removed
		/// after they fade out.
		/// </summary>
		private AbsoluteLayout alImgView;
        private ActionImage imgClose;
		private ActionImage imgShare;
		/// <summary>
		/// The most recently built container; switchFoto reads its image scale to avoid advancing a
		/// zoomed slideshow photo.
		/// </summary>
		private PinchToZoomContainer zoomContainer;

		private TextLabel lblFotoCopyright;
		private TextLabel lblFotoBez;

		private StackLayout slFotoContainer;

		/// <summary>
		/// Raises OnFotoClicked; it is attached to the close button in viewer mode and to every
		/// loaded image in slideshow mode.
		/// </summary>
		private TapGestureRecognizer tgr;
		private TapGestureRecognizer tgrShare;

		public List<fotogalerieItem> GalerieItems { get; set; }

		public bool IsIdleTimerSlideshow { get; set; }
		public bool ShowFotoBez { get; set; }

		/// <summary>
		/// switchFoto looks this item up in GalerieItems, so it must be an element of that list.
		/// </summary>
		private fotogalerieItem CurrentItem { get; set; }

		public delegate void FotoClicked(
			object sender,
			EventArgs e
		);

		public event FotoClicked OnFotoClicked;

		public delegate void FotoZoomed(
			object sender,
			bool zoomedIn
		);

		public event FotoZoomed OnFotoZoomed;

		/// <summary>
		/// runAsIdleTimerSlideshow is fixed for the object's lifetime and decides which controls
		/// get built here and how LoadDetailData wires each image.
		/// </summary>
		public fotoView( Gem2GoHttpConnection instanceHttpConnection, bool runAsIdleTimerSlideshow = false )
			: base()
		{
            this.instanceHttpConnection = instanceHttpConnection;

            this.IsIdleTimerSlideshow = runAsIdleTimerSlideshow;

			//important cannot set via SetAppThemeColor! -- screen gets white ... 
			this.BackgroundColor = Color.Black;

			this.tgr = new TapGestureRecognizer();
			tgr.Tapped +=
				( s, e ) =>
				{
					if ( this.OnFotoClicked != null )
						this.OnFotoClicked( this, e );
				};

			AbsoluteLayout foreArea = new AbsoluteLayout();
			AbsoluteLayout.SetLayoutBounds( foreArea, new Rectangle( 0, 0, 1, 1 ) );
			AbsoluteLayout.SetLayoutFlags( foreArea, AbsoluteLayoutFlags.All );

			this.alImgView = new AbsoluteLayout();
			AbsoluteLayout.SetLayoutBounds( alImgView, new Rectangle( 0, 0, 1, 1 ) );
			AbsoluteLayout.SetLayoutFlags( alImgView, AbsoluteLayoutFlags.All );

			foreArea.Children.Add( this.alImgView );

			this.Content = foreArea;

			// The close button and the navigation arrows exist only in viewer mode; in slideshow
			// mode these fields stay null, which LoadDetailData checks before updating the arrows.
			if ( !this.IsIdleTimerSlideshow )
			{
                this.imgClose = new ActionImage( LayoutSettings.LayoutImage.ActionHotButton, FontAwesome.FATimes, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightActionClose );
                this.imgClose.CircleSize = 47;

				this.imgClose.GestureRecognizers.Add( this.tgr );
				this.imgClose.AltText = AppResourceTexts.sprclosefullscreen;

				AbsoluteLayout.SetLayoutBounds( this.imgClose, new Rectangle( 0.95, 0.03, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize ) );
				AbsoluteLayout.SetLayoutFlags( this.imgClose, AbsoluteLayoutFlags.PositionProportional );
				( this.Content as AbsoluteLayout ).Children.Add( this.imgClose );

				this.lblArrowLeft = LayoutSettings.getFontAwesomeIconsLabel( LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightSettings, null );
				this.lblArrowLeft.Text = FontAwesome.FAChevronLeft;
				this.lblArrowLeft.TextColor = Color.White;
				this.lblArrowLeft.AltText = AppResourceTexts.lblZurueck;

				AbsoluteLayout.SetLayoutBounds( this.lblArrowLeft, new Rectangle( 0.05, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize ) );
				AbsoluteLayout.SetLayoutFlags( this.lblArrowLeft, AbsoluteLayoutFlags.PositionProportional );
				( this.Content as AbsoluteLayout ).Children.Add( this.lblArrowLeft );
				
				// Arrows start hidden and moved off screen; LoadDetailData reveals them once the
				// item's position in the list is known.
				this.lblArrowLeft.IsVisible = false;
				this.lblArrowLeft.TranslationX = LayoutSettings.appContainerOutOfBounds;
				
				TapGestureRecognizer tgrArrowLeft = new TapGestureRecognizer();
                tgrArrowLeft.Tapped
                    +=
                    ( s, e ) =>
                    {
                        // isArrow true is what lets switchFoto act in viewer mode.
                        this.switchFoto( false, true );
                    };
                this.lblArrowLeft.GestureRecognizers.Add( tgrArrowLeft );

				this.lblArrowRight = LayoutSettings.getFontAwesomeIconsLabel( LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightSettings, null );
				this.lblArrowRight.Text = FontAwesome.FAChevronRight;
				this.lblArrowRight.TextColor = Color.White;
				this.lblArrowRight.AltText = AppResourceTexts.lblWeiter;

				AbsoluteLayout.SetLayoutBounds( this.lblArrowRight, new Rectangle( 0.95, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize ) );
				AbsoluteLayout.SetLayoutFlags( this.lblArrowRight, AbsoluteLayoutFlags.PositionProportional );
				( this.Content as AbsoluteLayout ).Children.Add( this.lblArrowRight );
				
				this.lblArrowRight.IsVisible = false;
				this.lblArrowRight.TranslationX = LayoutSettings.appContainerOutOfBounds;
				
				TapGestureRecognizer tgrArrowRight = new TapGestureRecognizer();
                tgrArrowRight.Tapped
                    +=
                    ( s, e ) =>
                    {
                        this.switchFoto( true, true );
                    };
                this.lblArrowRight.GestureRecognizers.Add( tgrArrowRight );
            }

            // Both labels start hidden and become visible only when LoadDetailData finds non-empty
            // text for them.
            this.lblFotoCopyright = LayoutSettings.getLayoutLabel( LayoutSettings.LabelLayout.LabelFotoOverlay, null, false );
			this.lblFotoCopyright.VerticalOptions = LayoutOptions.FillAndExpand;
			this.lblFotoCopyright.HorizontalOptions = LayoutOptions.StartAndExpand;
			this.lblFotoCopyright.IsVisible = false;
			
			this.lblFotoBez = LayoutSettings.getLayoutLabel( LayoutSettings.LabelLayout.LabelFotoOverlay, null, false );
			this.lblFotoBez.VerticalOptions = LayoutOptions.FillAndExpand;
			this.lblFotoBez.HorizontalOptions = LayoutOptions.StartAndExpand;
			this.lblFotoBez.Lines = 7;
			this.lblFotoBez.LineBreakMode = LineBreakMode.TailTruncation;
			this.lblFotoBez.IsVisible = false;
			
			this.slFotoContainer = new StackLayout()
			{
				Spacing = 0,
			};
			
			this.slFotoContainer.IsVisible = false;
			this.slFotoContainer.VerticalOptions = LayoutOptions.EndAndExpand;
			this.slFotoContainer.BackgroundColor = Color.Black;

			// On iOS the overlay gets 6 units of bottom padding.
			if ( Device.RuntimePlatform == Device.iOS )
			{
				this.slFotoContainer.Padding = new Thickness( 0, 0, 0, 6 );
			}
			
			// The overlay sits at the bottom of the screen at half opacity, so the photo shows
			// through behind the text.
			this.slFotoContainer.Opacity = 0.5;

			AbsoluteLayout.SetLayoutBounds( this.slFotoContainer, new Rectangle( 0, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize ) );
			AbsoluteLayout.SetLayoutFlags( this.slFotoContainer, AbsoluteLayoutFlags.PositionProportional );
			
			Grid grd = new Grid()
			{
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength( 0.75, GridUnitType.Star ) },
					new ColumnDefinition { Width = new GridLength( 0.25, GridUnitType.Star ) },
				},
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
				},
				VerticalOptions = LayoutOptions.EndAndExpand,
				RowSpacing = 6,
				ColumnSpacing = 0,
			};
			
			grd.Children.Add( this.lblFotoBez, 0, 0 );
			grd.Children.Add( this.lblFotoCopyright, 0, 1 );
			
			this.slFotoContainer.Children.Add( grd );

			( this.Content as AbsoluteLayout ).Children.Add( this.slFotoContainer );

            // Sharing is offered only in viewer mode and only when App.KioskGnr is 0.
            if ( !this.IsIdleTimerSlideshow && App.KioskGnr == 0 )
            {
				this.imgShare = new ActionImage( LayoutSettings.LayoutImage.ActionHotButton, FontAwesome.FAShareAlt, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidActionClose );
				this.imgShare.CircleSize = 47;

                this.tgrShare = new TapGestureRecognizer();
                tgrShare.Tapped
                    +=
                    ( s, e ) =>
                    {
                        // Cuts the URL at the first "&cts" or "&cropping" and drops the rest, e.g.
                        // "…?id=5&cts=1&w=2" becomes "…?id=5"; a match at position 0 is left
                        // alone.
                        string shareFoto = CurrentItem.Foto;
                        if ( shareFoto.IndexOf( "&cts" ) > 0 )
                            shareFoto = shareFoto.Substring( 0, shareFoto.IndexOf( "&cts" ) );
                        if ( shareFoto.IndexOf( "&cropping" ) > 0 )
                            shareFoto = shareFoto.Substring( 0, shareFoto.IndexOf( "&cropping" ) );

						App.ShareUrl(
							!string.IsNullOrEmpty( CurrentItem.GalleryBez ) ? CurrentItem.GalleryBez : "", //if no title given we need emtpy string, otherwise Android continues to open without sharing
                            shareFoto
                        );
                    };
                this.imgShare.GestureRecognizers.Add( this.tgrShare );

				this.imgShare.FAMargin = new Thickness( -3, 0, 0, 0 );
                this.imgShare.AltText = AppResourceTexts.lblTeilen;
				AbsoluteLayout.SetLayoutBounds( this.imgShare, new Rectangle( 0.95, 0.99, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize ) );
                AbsoluteLayout.SetLayoutFlags( this.imgShare, AbsoluteLayoutFlags.PositionProportional );
                ( this.Content as AbsoluteLayout ).Children.Add( this.imgShare );
            }
		}

		/// <summary>
		/// Moves one item forward or back from CurrentItem and loads it, or does nothing when the
		/// move is not allowed.
		/// </summary>
		public void switchFoto( bool forward, bool isArrow = false )
		{
			// Does nothing when no list is set, when a non-arrow call comes in viewer mode, or
			// when the slideshow image is zoomed in (scale above 1).
			if ( this.GalerieItems == null || ( !this.IsIdleTimerSlideshow && !isArrow ) || ( this.IsIdleTimerSlideshow && this.zoomContainer != null && this.zoomContainer.img != null && this.zoomContainer.img.Scale > 1 ) )
				return;

			// A CurrentItem missing from the list (index -1) is treated as an error and throws.
			int indexFound = this.GalerieItems.IndexOf( this.CurrentItem );
            Logger.Log( "FotoIdx:" + indexFound.ToString() );
			if ( indexFound < 0 )
				throw new Exception( "--should not happen / check code--" );

			// Only the slideshow wraps, and only forward: with 5 items, forward from index 4 gives
			// 5, which resets to 0. Back from index 0 gives -1, which the range check then skips.
			indexFound += ( forward ? 1 : -1 );

            //if slideshow reached last image, restart with index 0
            if ( IsIdleTimerSlideshow && indexFound == GalerieItems.Count )
                indexFound = 0;

            // In viewer mode, moving past either end loads nothing, so the current photo stays.
            if ( indexFound >= 0 && indexFound < this.GalerieItems.Count )
				this.LoadDetailData( this.GalerieItems[indexFound] );
		}
		
		public void LoadDetailData( fotogalerieItem fotoItem )
		{
			this.CurrentItem = fotoItem;

			//fade out old image
			if ( this.alImgView.Children.Count > 0 )
			{
                // The fade takes 250 ms, or 0 when animations are off. The removal is queued on
                // the main thread, so it runs after this method has inserted the new container at
                // index 0. Keeping only child 0 then removes the old container along with any
                // earlier leftovers.
                this.alImgView.Children[0].FadeTo(
                    0,
                    ( uint )( App.IsAnimationEnabled() ? 250 : 0 )
                )
                .ContinueWith(
                    ( x ) =>
                    {
                        Device.BeginInvokeOnMainThread(
                            () =>
                            {
                                while ( this.alImgView.Children.Count > 1 ) { this.alImgView.Children.RemoveAt( 1 ); }
                            } );
                    }
               );
			}

			//load foto info data             
			List<jsonFotoInfo> fotoInfo = null;
			// Photo info is fetched only for URLs containing "getimage" (case-insensitive). The
			// request runs on a worker task, but this method blocks until the result is back.
			if ( fotoItem.Foto.ToLower().Contains( "getimage" ) )
			{
                Task<List<jsonFotoInfo>> rv = Task<List<jsonFotoInfo>>.Factory.StartNew( () =>

                this.instanceHttpConnection.getDataList<jsonFotoInfo>(
                    "fotoinfo",
                    new KeyValuePair<string, string>( "fotourl", Uri.EscapeDataString( fotoItem.Foto ) )
                ).Result );

                fotoInfo = rv.Result;
            }
			// isVideo is true only when the first info entry has typid 2; it decides whether the
			// image and container get the orientation and zoom handlers.
			bool isVideo = ( fotoInfo != null && fotoInfo.Any() && fotoInfo[0].typid == 2 );

            #region init. foto display
            CachedImageFF curImage = new CachedImageFF( false, true )
            {
                Aspect = Aspect.AspectFit,
            };
            
            // The image starts at opacity 0 and fades in only once it has loaded, then raises
            // OnContentLoaded.
            curImage.AfterLoading += 
				( s, e ) =>
				{
                    curImage.FadeTo(
                        1,
                        ( uint )( App.IsAnimationEnabled() ? 250 : 0 )
                    );

					this.OnContentLoaded( null ); //raise OnContentLoaded event bubbeling up the visual tree 
				};

			curImage.WidthRequest = LayoutSettings.appContainerWidth;
			curImage.HeightRequest = LayoutSettings.appContainerHeight;

			// Requests the photo at the container size in physical pixels, e.g. a 400 x 700
			// container at density 2.5 asks for 1000 x 1750.
			curImage.UrlSource = 
				this.CurrentItem.getResizedImageUrl(
					this.CurrentItem.Foto,
					( int )( LayoutSettings.appContainerWidth * LayoutSettings.appDisplayDensity ),
					( int )( LayoutSettings.appContainerHeight * LayoutSettings.appDisplayDensity ),
                    fitBox: false,
					forceReload: true
				);

			// Sets a first AltText from the item; the fetched info's altbez replaces it later if
			// present.
			if ( !string.IsNullOrEmpty( fotoItem.AltBez ) )
			{
				curImage.AltText = fotoItem.AltBez;
			}

			if ( this.IsIdleTimerSlideshow || isVideo )
			{
				curImage.OnFotoZoomed += CurImage_OnFotoZoomed;
                curImage.OnOrientationChanged += CurImage_OnOrientationChanged;
            }
            #endregion

            #region init. zoomcontainer
            this.zoomContainer = new PinchToZoomContainer(
                curImage,
                !this.IsIdleTimerSlideshow,
                ( this.IsIdleTimerSlideshow || isVideo )
            );

            AbsoluteLayout.SetLayoutBounds( this.zoomContainer, new Rectangle( 0.5, 0.5, 1, 1 ) );
			AbsoluteLayout.SetLayoutFlags( this.zoomContainer, AbsoluteLayoutFlags.All );
            #endregion

			// In slideshow mode there is no close button, so tapping the photo itself raises
			// OnFotoClicked.
			if ( this.IsIdleTimerSlideshow )
				curImage.GestureRecognizers.Add( this.tgr );

			curImage.Opacity = 0;
			this.alImgView.Children.Insert( 0, this.zoomContainer );

			// The overlay is hidden for every new item, so a previous caption never lingers; for
			// non-"getimage" URLs it stays hidden.
			this.lblFotoBez.IsVisible = false;
			this.lblFotoCopyright.IsVisible = false;
			this.slFotoContainer.IsVisible = false;

			( this.Content as AbsoluteLayout ).ForceLayout();

			if ( fotoItem.Foto.ToLower().Contains( "getimage" ) )
			{
				// The caption update is queued on the main thread and runs after the rest of this
				// method.
				Device.BeginInvokeOnMainThread( 
					() =>
					{
                        // With ShowFotoBez on, the item's Bezeichnung leads the caption. With
                        // Bezeichnung "Rathaus" and info bez "Ansicht", the caption reads
                        // "Rathaus\r\nAnsicht". With no info at all, a one-entry list holding only
                        // the Bezeichnung is created.
                        if ( this.ShowFotoBez && !string.IsNullOrEmpty( fotoItem.Bezeichnung ) )
                        {
                            if ( fotoInfo != null && fotoInfo.Any() )
                            {
                                fotoInfo[0].bez
                                    =
                                    fotoItem.Bezeichnung
                                    +
                                    (
                                        !string.IsNullOrEmpty( fotoInfo[0].bez )
                                            ?
                                                "\r\n" + fotoInfo[0].bez
                                            :
                                                ""
                                    );
                            }
                            else
                            {
                                fotoInfo = new List<jsonFotoInfo>();
                                fotoInfo.Add( new jsonFotoInfo()
                                {
                                    bez = fotoItem.Bezeichnung
                                } );
                            }
                        }

						if ( fotoInfo != null && fotoInfo.Any() )
						{
							if ( lblFotoBez != null && !string.IsNullOrEmpty( fotoInfo[0].bez ) )
							{
								lblFotoBez.Text = fotoInfo[0].bez;
								lblFotoBez.IsVisible = true;
								this.slFotoContainer.IsVisible = true;
							}
                
							if ( lblFotoCopyright != null && !string.IsNullOrEmpty( fotoInfo[0].copyright ) )
							{
								// Prefixes "© " unless the text already starts with ©, e.g.
								// "Stadt" becomes "© Stadt".
								lblFotoCopyright.Text = ( !fotoInfo[0].copyright.StartsWith( "©" ) ? "© " : "" ) + fotoInfo[0].copyright;
								lblFotoCopyright.IsVisible = true;
								this.slFotoContainer.IsVisible = true;
							}
						    
                            if ( curImage != null && !string.IsNullOrEmpty( fotoInfo[0].altbez ) )
                            {
							    curImage.AltText = fotoInfo[0].altbez;
						    }
					    }

						( this.Content as AbsoluteLayout ).ForceLayout();
					} );
			}

			// The arrows are updated only in viewer mode with more than one item; otherwise they
			// keep their earlier state.
			if ( !this.IsIdleTimerSlideshow && this.GalerieItems != null && this.GalerieItems.Count > 1 && this.CurrentItem != null )
			{
				if ( this.lblArrowLeft != null )
				{
					// The left arrow shows from the second item on and the right arrow up to the
					// second-to-last. For 3 items at index 0, only the right arrow shows; at index
					// 2, only the left.
					this.lblArrowLeft.TranslationX = ( this.GalerieItems.IndexOf( this.CurrentItem ) > 0 ) ? 0 : LayoutSettings.appContainerOutOfBounds;
					this.lblArrowLeft.IsVisible = ( this.GalerieItems.IndexOf( this.CurrentItem ) > 0 );
				}
                
                if ( this.lblArrowRight != null )
				{
					this.lblArrowRight.TranslationX = ( this.GalerieItems.IndexOf( this.CurrentItem ) < this.GalerieItems.Count - 1 ) ? 0 : LayoutSettings.appContainerOutOfBounds;
					this.lblArrowRight.IsVisible = ( this.GalerieItems.IndexOf( this.CurrentItem ) < this.GalerieItems.Count - 1 );
                }
			}
		}

        /// <summary>
        /// Acts only in slideshow mode on iOS.
        /// </summary>
        private void CurImage_OnOrientationChanged( object sender, double width, double height )
        {
            //on some devices on ios needed to reintialize layout when interface orientation is changed
            //otherwise foto/layout is displayed wrong/cutted
            if ( !IsIdleTimerSlideshow
                || Device.RuntimePlatform != Device.iOS
                || this.alImgView == null
                || this.zoomContainer == null )
                return;

            Device.BeginInvokeOnMainThread(
                () =>
                {
                    // Clearing first leaves LoadDetailData with no old image to fade, so the
                    // current item is rebuilt from scratch at the new size.
                    this.alImgView.Children.Clear();

                    AbsoluteLayout.SetLayoutBounds( this.alImgView, new Rectangle( 0, 0, 1, 1 ) );
                    AbsoluteLayout.SetLayoutFlags( this.alImgView, AbsoluteLayoutFlags.All );

                    this.LoadDetailData( this.CurrentItem );
                } );
        }

        private void CurImage_OnFotoZoomed( object sender, bool zoomedIn )
		{
		}
}
}
