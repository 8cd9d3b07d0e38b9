using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using Drarivan.FormFixSdk;

namespace Drarivan.FormFixSdk
{
    /// <summary>
    /// Represents the result of a form registration operation.
    /// </summary>
    public class RegistrationResult : IDisposable
    {
        /// <summary>
        /// True only when this result owns formModel and must dispose it. SetAutoDisposeFormModel
        /// sets it and the FormModel setter clears it.
        /// </summary>
        private bool autoDisposeFormModel = false;
        /// <summary>
        /// Model whose size and resolution define the aligned output. It is null until a
        /// registration method assigns it.
        /// </summary>
        private FormModel formModel = null;

        private readonly FormFix workspace;
        /// <summary>
        /// Internal so the processor can pass this handle to the native registration call that
        /// fills it.
        /// </summary>
        internal SatelliteHandle pObject = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistrationResult"/> class, using the specified <see cref="FormFix"/> object.
        /// </summary>
        /// <param name="workspace">The workspace (<see cref="FormFix"/> object) to use when creating the <see cref="RegistrationResult"/> object.</param>
        /// <exception cref="FormFixException">The <see cref="FormFixException.Error"/> property of the exception is not <see cref="FormFixErrors.NoError"/>.</exception>
        public RegistrationResult(FormFix workspace)
        {
            this.workspace = workspace;

            ErrorInfo errorInfo = new ErrorInfo();
            try
            {
                int retCode = Drarivan.FormFixSdk.WorkerImports.WorkerRegistrationResult_Constructor(workspace.Worker, out pObject, errorInfo);
                if (retCode != 0)
                {
                    FormFixException.ThrowErrorInfo(errorInfo);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Returns a new <see cref="FormImage"/> object containing an aligned version of the supplied image to which this <see cref="RegistrationResult"/> instance refers.
        /// </summary>
        /// <param name="unalignedImage">The <see cref="FormImage"/> object containing the image to be aligned.</param>
        /// <returns>Returns a new <see cref="FormImage"/> object containing an aligned version of the supplied image to which this <see cref="RegistrationResult"/> instance refers.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="unalignedImage"/> is a null reference (<b>Nothing</b> in Visual Basic).</exception>
        /// <exception cref="ArgumentException">There is no image data stored within the supplied <see cref="FormImage"/> object. It might be that no image data has been imported to the <see cref="FormImage"/> object, or that image data has been released by passing the value <b>true</b> to one of the following methods: <see cref="FormImage.ToHdib"/>, <see cref="FormImage.ToHbitmap"/>, <see cref="FormImage.ToBitmap()"/> or <see cref="FormImage.ToImage"/>.</exception>
        /// <exception cref="FormFixException">The <see cref="FormFixException.Error"/> property of the exception is not <see cref="FormFixErrors.NoError"/> .</exception>
        public FormImage AlignImage(FormImage unalignedImage)
        {
            // Check the parameters
            if (unalignedImage == null)
            {
                throw new System.ArgumentNullException("unalignedImage", "The argument must not have a null value.");
            }
            if (!unalignedImage.IsImagePresent)
            {
                throw new System.ArgumentException("There is no image data stored within the supplied FormImage object. It might be that no image data has been imported to the FormImage object, or that image data has been released by passing the value 'true' to one of the following methods: ToHdib(), ToHbitmap(), ToBitmap(), or ToImage().", "unalignedImage");
            }

            // The new image is disposed if alignment fails, so only a fully aligned image is ever
            // returned.
            FormImage alignedFormImage = new FormImage(workspace);
            try
            {
                AlignImage(unalignedImage, alignedFormImage);                
            }
            catch (Exception)
            {
                alignedFormImage.Dispose();
                throw;
            }

            return alignedFormImage;
        }
        
        /// <summary>
        /// Stores inside the supplied <see cref="FormImage"/> object an aligned version of the supplied source image.
        /// </summary>
        /// <param name="sourceImage">The <see cref="FormImage"/> object containing the image to be aligned.</param>
        /// <param name="destinationImage">The <see cref="FormImage"/> object in which the aligned version of the supplied source image is to be stored.</param>
        internal void AlignImage(FormImage sourceImage, FormImage destinationImage)
        {
            ErrorInfo errorInfo = new ErrorInfo();
            // Requires formModel to be set. The output takes the model's width and height. Source
            // and destination may be the same image, which is how the processor aligns in place.
            int retCode = Drarivan.FormFixSdk.WorkerImports.WorkerRegistrationResult_AlignImage(pObject, 
                                                                            destinationImage.pObject, 
                                                                            sourceImage.pObject, 
                                                                            formModel.Width, formModel.Height, 
                                                                            errorInfo);
            if (retCode != 0)
            {
                FormFixException.ThrowErrorInfo(errorInfo);
            }

            // Retrieve form model resolution information and store in resultant image
            destinationImage.HorizontalResolution = formModel.HorizontalResolution;
            destinationImage.VerticalResolution = formModel.VerticalResolution;
            destinationImage.ResolutionUnit = formModel.ResolutionUnit;
        }
        
        
        /// <summary>
        /// Returns the transformation matrix obtained with the registration operation to which this <see cref="RegistrationResult"/> instance refers, for the image aligning operation.
        /// </summary>
        /// <returns>Returns the transformation matrix obtained with the registration operation to which this <see cref="RegistrationResult"/> instance refers, for the image aligning operation.</returns>
        public Matrix GetAffineTransformation()
        {
            // Declared outside the try so the catch can dispose a matrix that was already built.
            Matrix matrix = null;
            
            try
            {
                double element11;
                double element21;
                double element31;
                double element12;
                double element22;
                double element32;
                ErrorInfo errorInfo = new ErrorInfo();
                // The worker reports the inverse transform as six doubles, read fresh on each
                // call. A nonzero return code throws before any Matrix is created.
                int retCode = Drarivan.FormFixSdk.WorkerImports.WorkerRegistrationResult_GetInverseTransform(pObject, out element11, out element21, out element31, out element12, out element22, out element32, errorInfo);
                if (retCode != 0)
                {
                    FormFixException.ThrowErrorInfo(errorInfo);
                }

                // A GDI+ Matrix holds single-precision values, so each element is narrowed. Digits
                // beyond about seven significant places are lost, and values outside float range
                // become infinity.
                float single11 = System.Convert.ToSingle(element11);
                float single21 = System.Convert.ToSingle(element21);
                float single31 = System.Convert.ToSingle(element31);
                float single12 = System.Convert.ToSingle(element12);
                float single22 = System.Convert.ToSingle(element22);
                float single32 = System.Convert.ToSingle(element32);
                matrix = new Matrix(single11, single12, single21, single22, single31, single32);
            }
            catch(Exception)
            {
                if (matrix != null)
                {
                    matrix.Dispose();
                }
                matrix = null;

                throw;
            }

            // Each call creates a new Matrix, which the caller owns and must dispose.
            return matrix;
        }
        

        /// <summary>
        /// Gets the completion state of the registration of a form image to a <see cref="FormModel"/> object.
        /// </summary>
        /// <value>The completion result (reason) of the registration.</value>
        /// <exception cref="FormFixException">The <see cref="FormFixException.Error"/> property of the exception is not <see cref="FormFixErrors.NoError"/>.</exception>
        public RegistrationState State
        {
            get
            {
                RegistrationState completionResult;
                ErrorInfo errorInfo = new ErrorInfo();
                // The state is queried from the native object on every read, not cached.
                int retCode = Drarivan.FormFixSdk.WorkerImports.WorkerRegistrationResult_GetState(pObject, out completionResult, errorInfo);
                if (retCode != 0)
                {
                    FormFixException.ThrowErrorInfo(errorInfo);
                }

                return completionResult;
            }
        }


        /// <summary>
        /// Gets or sets the internal form model object.
        /// </summary>
        internal FormModel FormModel
        {
            get 
            {
                return formModel;
            }
            set
            {
                // A model assigned through this setter is borrowed, so Dispose leaves it to its
                // owner.
                autoDisposeFormModel = false;
                formModel = value;
            }
        }

        /// <summary>
        /// Automatically dispose the form model when the RegistrationResult is destroyed
        /// </summary>
        internal void SetAutoDisposeFormModel(FormModel value)
        {
            // Takes ownership: Dispose releases this model together with the native result.
            autoDisposeFormModel = true;
            formModel = value;
        }


        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="RegistrationResult"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing"><b>true</b> to release both managed and unmanaged resources; <b>false</b> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The owned model is released before the native handle. A borrowed model is never
            // touched.
            if (autoDisposeFormModel && (formModel != null))
            {
                formModel.Dispose();
                formModel = null;
            }

            if (pObject != null && !pObject.IsInvalid && !pObject.IsClosed)
            {
                pObject.Dispose();
                // Clearing the reference after release turns a second Dispose into a no-op.
                pObject = null;
            }
        }

        /// <summary>
        /// Releases all the resources used by this <see cref="RegistrationResult"/>.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="RegistrationResult"/>.
        /// </summary>
        ~RegistrationResult()
        {
            // Dispose of none-managed resources only
            Dispose(false);
        }
    }
}
