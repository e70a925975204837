/* Phone page: a tap shows or hides the bar. */
document.addEventListener('click', function () {
    var bar = document.getElementById('bar');
    bar.style.display = bar.style.display === 'none' ? '' : 'none';
});
